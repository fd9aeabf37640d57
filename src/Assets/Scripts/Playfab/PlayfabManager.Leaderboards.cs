using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        /// <summary>
        /// Set once the around-player board has loaded for the first time.
        /// </summary>
        public static bool bPlayerLeaderboardLoaded;

        /// <summary>
        /// The cloud script revision the game's calls run.
        /// </summary>
        public CloudScriptRevisionOption CloudScriptRevision = CloudScriptRevisionOption.Live;

        private readonly Leaderboards _leaderboards = new Leaderboards();
        private readonly ClanData _clan = new ClanData();

        /// <summary>
        /// The boards by view (global, around the player, country, tournaments).
        /// </summary>
        public Leaderboards Leaderboards
        {
            get { return _leaderboards; }
        }

        /// <summary>
        /// The player's rank on the crowns board, 1 for the first; 0 until the board has loaded.
        /// </summary>
        public int PlayerPosition { get; set; }

        /// <summary>
        /// The player's country, as the flags show it.
        /// </summary>
        public string PlayerCountry
        {
            get { return MultiplayerData.PlayerCountry; }
        }

        /// <summary>
        /// The clan that GetClan loads: its settings and then its members' profiles.
        /// </summary>
        public ClanData Clan
        {
            get { return _clan; }
        }

        /// <summary>
        /// Asks the server for the team of the given player to play again (a revenge). The opponent
        /// waiting for the next match is dropped; the answer takes its place in
        /// MultiplayerData.NextOpponent.
        /// </summary>
        public void GetOpponentTeam(string opponentID)
        {
            MultiplayerData.NextOpponent = null;
            RequestOpponentTeam(opponentID);
        }

        /// <summary>
        /// Marks the match history entry as revenged on the server (cloud script "updateRevenge").
        /// </summary>
        public void updateRevenge(int historyID, string opponentID)
        {
            ExecuteCloudScript("updateRevenge", new Dictionary<string, object>
            {
                { "Id", historyID },
                { "OpponentId", opponentID }
            });
        }

        /// <summary>
        /// Asks the server for the player's past league matches (the "MatchHistory" of the
        /// player's data, oldest first); onLoaded gets them, an empty list when none is held.
        /// </summary>
        public void GetMatchHistory(Action<JsonArray> onLoaded)
        {
            var request = new GetUserDataRequest { Keys = new List<string> { "MatchHistory" } };
            PlayFabClientAPI.GetUserData(request, result =>
            {
                UserDataRecord history;
                onLoaded(result.Data.TryGetValue("MatchHistory", out history) ? JsonWrapper.DeserializeObject<JsonArray>(history.Value) : new JsonArray());
            }, OnApiError);
        }

        /// <summary>
        /// Loads the clan the player is a member of, when the server holds one for the player
        /// (the "ClanID" of the player's data).
        /// </summary>
        public void LoadPlayerClan()
        {
            var request = new GetUserDataRequest { Keys = new List<string> { "ClanID" } };
            PlayFabClientAPI.GetUserData(request, result =>
            {
                UserDataRecord clanID;
                if (result.Data.TryGetValue("ClanID", out clanID))
                {
                    _clan.LoadClan(clanID.Value);
                }
            }, OnApiError);
        }

        /// <summary>
        /// Loads the clan's shared group (members and settings) into Clan, then its members'
        /// profiles; onLoaded (may be null) gets the group's data.
        /// </summary>
        public void GetClan(string clanID, Action<GetSharedGroupDataResult> onLoaded)
        {
            var request = new GetSharedGroupDataRequest { SharedGroupId = clanID, GetMembers = true };
            PlayFabClientAPI.GetSharedGroupData(request, result =>
            {
                _clan.SetUpClan(result);
                _clan.LoadClanMembersInfo();
                if (onLoaded != null)
                {
                    onLoaded(result);
                }
            }, OnApiError);
        }

        /// <summary>
        /// Asks for each player's profile, one request every delay seconds. Each answer goes to
        /// onLoaded; a failed one comes as null.
        /// </summary>
        public void GetUsersProfiles(string[] playerIDs, PlayerProfileViewConstraints constraints, Action<GetPlayerProfileResult> onLoaded, float delay)
        {
            StartCoroutine(RequestProfiles(playerIDs, constraints, onLoaded, delay));
        }

        private IEnumerator RequestProfiles(string[] playerIDs, PlayerProfileViewConstraints constraints, Action<GetPlayerProfileResult> onLoaded, float delay)
        {
            foreach (string playerID in playerIDs)
            {
                var request = new GetPlayerProfileRequest { PlayFabId = playerID, ProfileConstraints = constraints };
                PlayFabClientAPI.GetPlayerProfile(request, onLoaded, error =>
                {
                    OnApiError(error);
                    onLoaded(null);
                });
                yield return new WaitForSeconds(delay);
            }
        }

        /// <summary>
        /// A finished tournament as the server's history keeps it: its period, the player's rank
        /// and the diamonds won.
        /// </summary>
        public class TournamentHistory
        {
            public enum TournamentType
            {
                daily,
                weekly,
                monthly
            }

            public TournamentType type;
            public int rank;
            public int reward;
        }
    }
}
