// Stand-in for the PlayFab client SDK (the game's server): not the server. An in-memory server that
// holds what the game writes, for one player at a time on this machine. Each call answers on the next
// frame, as the SDK answers from its own updater object.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode { Success = 0, Unknown = 1, AccountNotFound = 1001, InvalidParams = 1000 }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string GenerateErrorReport() { return "PlayFab error " + Error + ": " + ErrorMessage; }
    }

    /// <summary>The server's state: accounts by their custom ID, and what each holds.</summary>
    public static class PlayFabServer
    {
        internal static readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
        internal static string CurrentPlayer;

        /// <summary>Forgets every account, as a new server.</summary>
        public static void Reset() { Accounts.Clear(); CurrentPlayer = null; Updater.Pending.Clear(); }
    }

    /// <summary>The SDK's updater object: calls each answer on the next frame.</summary>
    internal class Updater : MonoBehaviour
    {
        internal static readonly List<Action> Pending = new List<Action>();
        private static Updater instance;

        internal static void Answer(Action answer)
        {
            if (instance == null)
            {
                var go = new GameObject("PlayFabHttp");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Updater>();
            }
            Pending.Add(answer);
        }

        private void Update()
        {
            var now = Pending.ToArray();
            Pending.Clear();
            foreach (var a in now) a();
        }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() { return PlayFabServer.CurrentPlayer != null; }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Updater.Answer(() =>
            {
                string id;
                bool created = false;
                if (!PlayFabServer.Accounts.TryGetValue(request.CustomId ?? "", out id))
                {
                    if (!request.CreateAccount || string.IsNullOrEmpty(request.CustomId))
                    {
                        errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.AccountNotFound, ErrorMessage = "User not found" });
                        return;
                    }
                    id = (0x1000000000000000L + PlayFabServer.Accounts.Count + 1).ToString("X");
                    PlayFabServer.Accounts[request.CustomId] = id;
                    created = true;
                }
                PlayFabServer.CurrentPlayer = id;
                resultCallback?.Invoke(new LoginResult { PlayFabId = id, NewlyCreated = created });
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }
}
