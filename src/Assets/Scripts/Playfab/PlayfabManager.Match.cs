using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;
using PlayFab;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private MatchResults _lastMatchResults;
        private readonly Signal _signalOnMatchResultsReceived = new Signal();

        /// <summary>
        /// Name of the league opponent of the current match; empty while there is none.
        /// </summary>
        public string OpponentName
        {
            get { return MultiplayerData.CurrentOpponent != null ? MultiplayerData.CurrentOpponent.Name : string.Empty; }
        }

        /// <summary>
        /// Dispatched each time a match result from the server is stored in LastMatchResults.
        /// </summary>
        public Signal SignalOnMatchResultsReceived
        {
            get { return _signalOnMatchResultsReceived; }
        }

        /// <summary>
        /// The server's result of the last league match; null until it arrives (and after the
        /// result display has shown it).
        /// </summary>
        public MatchResults LastMatchResults
        {
            get { return _lastMatchResults; }
            set
            {
                _lastMatchResults = value;
                if (value != null)
                {
                    _signalOnMatchResultsReceived.Dispatch();
                }
            }
        }

        /// <summary>
        /// The crowns the last shown match result added (negative for a loss).
        /// </summary>
        public int LastTimeAddedCrowns { get; set; }

        /// <summary>
        /// Sends a league match against a player to the server (cloud script "TmpMatchResult").
        /// </summary>
        public void OnMultiplayerMatchCompleted(int opponentLostCards, int playerLostCards, bool won, bool revenge, bool isTournament)
        {
            ExecuteCloudScript("TmpMatchResult", new Dictionary<string, object>
            {
                { "OpponentId", MultiplayerData.CurrentOpponent.PlayfabID },
                { "OpponentLostCards", opponentLostCards },
                { "PlayerLostCards", playerLostCards },
                { "Won", won },
                { "Revenge", revenge },
                { "Tournament", isTournament }
            });
        }

        /// <summary>
        /// Sends a league match against a boss to the server (cloud script "BossMatchResult").
        /// </summary>
        public void OnMultiplayerBossMatchCompleted(int opponentLostCards, int playerLostCards, bool won, int bossId)
        {
            ExecuteCloudScript("BossMatchResult", new Dictionary<string, object>
            {
                { "BossId", bossId },
                { "OpponentLostCards", opponentLostCards },
                { "PlayerLostCards", playerLostCards },
                { "Won", won }
            });
        }

        /// <summary>
        /// Records the stars a campaign match won in its season and saves the campaign's progress,
        /// and sends the match to the server (cloud script "onMatchFinished").
        /// </summary>
        public void OnMatchFinished(string seasonID, int matchIndex, int levelNumber, int opponentLostCards, int playerLostCards, bool won)
        {
            var season = (SoccerSeason)SoccerCampaignsManager.Instance.GetSeason(seasonID);
            SoccerCampaignsManager.Instance.SetMatchStars(seasonID, season.GetSeasonMatch(matchIndex).UniqueID.Value,
                season.MatchStarsPreset.CountStars(won, opponentLostCards, playerLostCards));
            SoccerCampaignsManager.Instance.SaveIfNeeded();
            ExecuteCloudScript("onMatchFinished", new Dictionary<string, object>
            {
                { "SeasonId", seasonID },
                { "MatchIndex", matchIndex },
                { "LevelNumber", levelNumber },
                { "OpponentLostCards", opponentLostCards },
                { "PlayerLostCards", playerLostCards },
                { "Won", won }
            });
        }

        private void ExecuteCloudScript(string functionName, Dictionary<string, object> parameters)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = functionName,
                FunctionParameter = parameters
            };
            PlayFabClientAPI.ExecuteCloudScript(request, OnCloudScriptResult, OnApiError);
        }
    }
}
