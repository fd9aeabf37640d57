using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private int _crowns;
        private readonly Signal<int> _signalOnCrownsChanged = new Signal<int>();

        /// <summary>
        /// The player's crowns (league points), as the server last gave them. Each change is
        /// dispatched on SignalOnCrownsChanged.
        /// </summary>
        public int Crowns
        {
            get { return _crowns; }
            set
            {
                if (_crowns != value)
                {
                    _crowns = value;
                    _signalOnCrownsChanged.Dispatch(value);
                }
            }
        }

        public Signal<int> SignalOnCrownsChanged
        {
            get { return _signalOnCrownsChanged; }
        }

        /// <summary>
        /// Tells the server that a campaign match starts (cloud script "onMatchStarting"). Settings
        /// of another kind come as null and are not sent.
        /// </summary>
        public void OnMatchStarting(CampaignLevelSettings settings)
        {
            if (settings == null)
            {
                return;
            }

            ExecuteCloudScript("onMatchStarting", new Dictionary<string, object>
            {
                { "SeasonId", settings.SeasonID },
                { "MatchId", settings.MatchID },
                { "LevelNumber", settings.LevelNumber }
            });
        }

        /// <summary>
        /// Stores the team quality the season's opponents are scaled against (cloud script
        /// "SavePlayerTeamQualityNew").
        /// </summary>
        public void SavePlayerQuality(int seasonIndex, float quality)
        {
            ExecuteCloudScript("SavePlayerTeamQualityNew", new Dictionary<string, object>
            {
                { "SeasonIndex", seasonIndex },
                { "Quality", quality }
            });
        }

        /// <summary>
        /// Asks the server for the season's next completion chest (cloud script
        /// "ClaimCampaignChest"); the answer names the chest and the season.
        /// </summary>
        public void ClaimCampaignChest(string seasonID)
        {
            ExecuteCloudScript("ClaimCampaignChest", new Dictionary<string, object>
            {
                { "seasonId", seasonID }
            });
        }

        /// <summary>
        /// Stores the campaign's progress in the player's data on the server, under the given keys.
        /// </summary>
        public void SaveCampaignProgress(Dictionary<string, string> progress)
        {
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = progress }, null, OnApiError);
        }

        /// <summary>
        /// Asks the server for the next league opponent (cloud script "GetOpponentTeam"), sending the
        /// player's crowns and team to match against. The answer waits in
        /// MultiplayerData.NextOpponent.
        /// </summary>
        public void GetOpponentTeam()
        {
            RequestOpponentTeam(null);
        }

        /// <summary>
        /// The opponent request, for a given opponent when opponentID is set (a revenge).
        /// </summary>
        private void RequestOpponentTeam(string opponentID)
        {
            var team = new List<Dictionary<string, object>>();
            foreach (LevelCardSetup setup in MultiplayerData.GetPlayerTeamSetups())
            {
                team.Add(new Dictionary<string, object>
                {
                    { "CardID", CardIDUtils.ToStringID(setup.CardID) },
                    { "Level", setup.Level }
                });
            }

            var parameters = new Dictionary<string, object>
            {
                { "Crowns", Crowns },
                { "Team", team }
            };
            if (opponentID != null)
            {
                parameters["OpponentId"] = opponentID;
            }
            var request = new ExecuteCloudScriptRequest { FunctionName = "GetOpponentTeam", FunctionParameter = parameters };
            PlayFabClientAPI.ExecuteCloudScript(request, OnOpponentTeamLoaded, OnApiError);
        }

        private void OnOpponentTeamLoaded(ExecuteCloudScriptResult result)
        {
            JsonObject answer = result.FunctionResult as JsonObject;
            if (answer == null)
            {
                UnityEngine.Debug.LogError("PlayFab: no opponent in the answer");
                return;
            }

            var opponent = new OpponentData
            {
                PlayfabID = (string)answer["PlayfabID"],
                Name = (string)answer["Name"],
                Country = (string)answer["Country"],
                Crowns = System.Convert.ToInt32(answer["Crowns"]),
                Type = (OpponentType)System.Enum.Parse(typeof(OpponentType), (string)answer["Type"]),
                Cards = new List<LevelCardSetup>()
            };
            foreach (JsonObject card in (JsonArray)answer["Cards"])
            {
                opponent.Cards.Add(new LevelCardSetup
                {
                    CardID = CardIDUtils.ToEnum((string)card["CardID"]),
                    Level = System.Convert.ToInt32(card["Level"])
                });
            }

            MultiplayerData.NextOpponent = opponent;
            if (IsLoading)
            {
                UpdateLoadingProgress();
            }
        }
    }
}
