using System.Collections.Generic;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// The game's link to its server: signs the player in and loads what the game needs from the
    /// server. IsLoading stays true until every loading step has ended.
    /// </summary>
    public partial class PlayfabManager : Singleton<PlayfabManager>
    {
        /// <summary>
        /// Steps counted by UpdateLoadingProgress before loading ends: the sign-in, then the
        /// player's place on the crowns board, the next league opponent, the title's data and the
        /// player's data.
        /// </summary>
        private const int LoadingSteps = 5;

        private int _loadedSteps;

        public bool IsLoading { get; private set; } = true;
        public float LoadingProgress { get; private set; }
        public string PlayfabId { get; private set; }

        public void Login()
        {
            _loadedSteps = 0;
            LoadingProgress = 0f;
            IsLoading = true;
            var request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
            PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnApiError);
        }

        private void OnLoginSuccess(LoginResult result)
        {
            PlayfabId = result.PlayFabId;
            Debug.LogFormat("PlayFab: signed in as {0}{1}", PlayfabId, result.NewlyCreated ? " (new player)" : "");
            UpdateLoadingProgress();
            LoadPlayerInfo();
            Leaderboards.Player.UpdateFromServer();
            ResyncData();
            ResetPlayerPeriodData();
            GetOpponentTeam();
            CheckAvailableOffers();
            LoadPlayerClan();
        }

        /// <summary>
        /// Counts one loading step as done.
        /// </summary>
        public void UpdateLoadingProgress()
        {
            _loadedSteps++;
            LoadingProgress = Mathf.Min(1f, (float)_loadedSteps / LoadingSteps);
            if (_loadedSteps >= LoadingSteps)
            {
                IsLoading = false;
            }
        }

        public void LogLoadingTimeoutError()
        {
            Debug.LogErrorFormat("PlayFab: loading has taken over 30 s ({0:P0} done)", LoadingProgress);
        }

        /// <summary>
        /// Stores the completed tutorials in the player's data on the server, each flag name set
        /// to "true".
        /// </summary>
        public void TutorialCompleted(List<string> tutorials)
        {
            var data = new Dictionary<string, string>();
            foreach (string tutorial in tutorials)
            {
                data[tutorial] = "true";
            }
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, null, OnApiError);
        }

        /// <summary>
        /// Stores on the server that the player skipped the tutorials (the AllTutorialsPlayed
        /// flag).
        /// </summary>
        public void TutorialSkipped()
        {
            TutorialCompleted(new List<string> { "AllTutorialsPlayed" });
        }

        public void OnApiError(PlayFabError error)
        {
            Debug.LogError(error.GenerateErrorReport());
        }
    }
}
