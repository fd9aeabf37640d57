/*
 * Loads one PlayFab leaderboard, or a country ranking built by a cloud script, and caches its rows
 * along with the player's own row. UpdateFromServer sends one of three requests. Each success path
 * stores the rows, stamps the UTC load time, then dispatches SignalOnLoaded and
 * SignalOnOwnPositionRefreshed. If the player's row is not among the loaded rows, a second one-row
 * request around the player fills OwnEntry and dispatches the own-position signal again. IsLoading
 * and IsLoadingOwnPosition are cleared on success or error, and errors are passed to
 * PlayfabManager.OnApiError.
 */
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab.Data
{
    public class Leaderboard
    {
        /// <summary>
        /// When countries is true, UpdateFromServer ignores aroundPlayer. maxEntries is sent as
        /// MaxResultsCount only by the two statistic requests, not by the cloud script request.
        /// </summary>
        public Leaderboard(string statisticName, bool aroundPlayer = false, int maxEntries = 100, bool countries = false)
        {
            StatisticName = statisticName;
            MaxEntries = maxEntries;
            _bAroundPlayer = aroundPlayer;
            _bCountries = countries;
        }

        //leaderboard's settings
        public string StatisticName { get; private set; }
        public int MaxEntries { get; private set; }

        //leaderboard's info
        public DateTime? LastUpdated { get; private set; }
        /// <summary>
        /// Null until the first load; a load three minutes ago gives 00:03:00.
        /// </summary>
        public TimeSpan? Age => LastUpdated != null ? DateTime.UtcNow - LastUpdated : null;
        /// <summary>
        /// A null Age makes the lifted comparison false, so this is false before any load. A list
        /// loaded six minutes ago is also false.
        /// </summary>
        public bool IsLoadedAndRecent => Entries != null && (Age < TimeSpan.FromMinutes(5));
        public bool IsLoading { get; private set; }
        public bool IsLoadingOwnPosition { get; private set; }

        public DateTime? NextReset { get; private set; }
        public int? Version { get; private set; }
        public List<PlayerLeaderboardEntry> Entries { get; private set; }

        /// <summary>
        /// Sent with every leaderboard request, including the one-row own-position request, so rows
        /// carry location, display name and tags.
        /// </summary>
        public PlayerProfileViewConstraints ProfileConstraints = new PlayerProfileViewConstraints()
        {
            ShowLocations = true,
            ShowDisplayName = true,
            ShowTags = true
        };

        /// <summary>
        /// Both signals carry no arguments; listeners read Entries and OwnEntry after the dispatch.
        /// </summary>
        private readonly Signal _signalOnLoaded = new Signal();
        public Signal SignalOnLoaded => _signalOnLoaded;

        private readonly Signal _signalOnOwnPositionRefreshed = new Signal();
        public Signal SignalOnOwnPositionRefreshed => _signalOnOwnPositionRefreshed;

        public PlayerLeaderboardEntry OwnEntry
        {
            get => _ownEntry;
            private set => _ownEntry = value;
        }

        /// <summary>
        /// IsLoading is set here and cleared when the answer or its error comes.
        /// </summary>
        public void UpdateFromServer()
        {
            IsLoading = true;
            // The country flag wins over aroundPlayer.
            if (_bCountries)
            {
                GetCountryLeaderboard();
                return;
            }
            if (!_bAroundPlayer)
                GetLeaderboard();
            else
                GetLeaderboardAroundPlayer();
        }

        /// <summary>
        /// Shared success path for both statistic requests. All fields are assigned before the
        /// first signal, so listeners see the new rows, version and reset time together.
        /// </summary>
        private void OnLoaded(List<PlayerLeaderboardEntry> entries, DateTime? nextReset, int version)
        {
            Entries = entries;
            LastUpdated = DateTime.UtcNow;
            NextReset = nextReset;
            Version = version;
            IsLoading = false;

            _signalOnLoaded.Dispatch();

            //owns entry
            OwnEntry = entries.Find((e) => e.PlayFabId.Equals(PlayfabManager.Instance.PlayfabId));
            // Dispatched even when OwnEntry is null; a second dispatch follows once the one-row
            // request answers.
            _signalOnOwnPositionRefreshed.Dispatch();

            // The player's row is outside the loaded page. The follow-up asks for one row at the
            // same version, so its position matches the list just stored.
            if (OwnEntry == null)
            {
                IsLoadingOwnPosition = true;
                PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest()
                {
                    PlayFabId = PlayfabManager.Instance.PlayfabId,
                    MaxResultsCount = 1,
                    StatisticName = StatisticName,
                    Version = version,
                    ProfileConstraints = ProfileConstraints
                }, OnPlayerPositionLoaded, (error) => { IsLoadingOwnPosition = false; PlayfabManager.Instance.OnApiError(error); });
            }
        }

        /// <summary>
        /// Also runs after a failed lookup leaves OwnEntry null; the flag is cleared and the signal
        /// is sent either way.
        /// </summary>
        private void OnPlayerPositionLoaded(GetLeaderboardAroundPlayerResult result)
        {
            // A player with no row keeps no own entry.
            if (result.Leaderboard != null && result.Leaderboard.Count >= 1)
                OwnEntry = result.Leaderboard[0];

            // On top-of-board lists, an own row with StatValue 0 gets Position -1, which listeners
            // see instead of the server's rank. Around-player boards keep the server's position.
            if (!_bAroundPlayer && _ownEntry != null && _ownEntry.StatValue == 0)
                _ownEntry.Position = -1;

            IsLoadingOwnPosition = false;
            _signalOnOwnPositionRefreshed.Dispatch();
        }

        /// <summary>
        /// Requests rows from the top of the statistic, up to MaxEntries.
        /// </summary>
        private void GetLeaderboard()
        {
            var request = new GetLeaderboardRequest
            {
                StatisticName = StatisticName,
                MaxResultsCount = MaxEntries,
                ProfileConstraints = ProfileConstraints,
            };
            PlayFabClientAPI.GetLeaderboard(request, OnGetLeaderboardSuccess, OnLoadError);
        }

        /// <summary>
        /// Shared error path for all three requests. Entries, LastUpdated and OwnEntry keep their
        /// earlier values, so a previous list stays in place.
        /// </summary>
        private void OnLoadError(PlayFabError error)
        {
            IsLoading = false;
            PlayfabManager.Instance.OnApiError(error);
        }

        private void OnGetLeaderboardSuccess(GetLeaderboardResult result)
        {
            OnLoaded(result.Leaderboard, result.NextReset, result.Version);
        }

        /// <summary>
        /// No PlayFabId is set, so PlayFab centres the rows on the signed-in player.
        /// </summary>
        private void GetLeaderboardAroundPlayer()
        {
            var request = new GetLeaderboardAroundPlayerRequest
            {
                StatisticName = StatisticName,
                MaxResultsCount = MaxEntries,
                ProfileConstraints = ProfileConstraints
            };
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, OnGetLeaderboardAroundPlayerSuccess, OnLoadError);
        }

        private void OnGetLeaderboardAroundPlayerSuccess(GetLeaderboardAroundPlayerResult result)
        {
            OnLoaded(result.Leaderboard, result.NextReset, result.Version);
        }

        /// <summary>
        /// The country ranking comes from a cloud script rather than a statistic. StatisticName and
        /// MaxEntries play no part here, and the revision comes from PlayfabManager.
        /// </summary>
        private void GetCountryLeaderboard() {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetCountries",
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, OnGetCountryLeaderboardSuccess, OnLoadError);
        }

        /// <summary>
        /// Replaces Entries wholesale with synthetic rows built from the script's country list.
        /// </summary>
        private void OnGetCountryLeaderboardSuccess(ExecuteCloudScriptResult result)
        {
            // Any other shape than a JSON array (a script error answers none) loads nothing.
            JsonArray arrayResult = result.FunctionResult as JsonArray;
            if (arrayResult == null)
            {
                IsLoading = false;
                return;
            }
            // The JSON array is turned back into text and parsed again as CountryItem records.
            CountryItem[] countries = JsonWrapper.DeserializeObject<CountryItem[]>(arrayResult.ToString());

            Entries = new List<PlayerLeaderboardEntry>();
            // Position is the array index, so ranks follow the script's order. Null items leave
            // gaps: items [A, null, B] give positions 0 and 2.
            for (int i = 0; i < countries.Length; ++i)
            {
                if(countries[i] != null)
                {
                    string id;
                    // Only the row for the player's own country carries the player's PlayfabId;
                    // every other row, and every row when PlayerCountry is null, gets "Unknown".
                    if (PlayfabManager.Instance.PlayerCountry != null)
                    {
                        if (countries[i].Country == PlayfabManager.Instance.PlayerCountry)
                            id = PlayfabManager.Instance.PlayfabId;
                        else
                            id = "Unknown";
                    }
                    else
                        id = "Unknown";

                    var entry = new PlayerLeaderboardEntry()
                    {
                        DisplayName = countries[i].Country,
                        PlayFabId = id,
                        Position = i,
                        StatValue = countries[i].Crowns
                    };
                    Entries.Add(entry);
                }
            }

            // Unlike OnLoaded, NextReset and Version keep their previous values, and no follow-up
            // own-position request is sent.
            LastUpdated = DateTime.UtcNow;
            IsLoading = false;

            _signalOnLoaded.Dispatch();

            // The own row is matched by country name, not by id. It stays null when the player's
            // country is absent or PlayerCountry is null.
            OwnEntry = Entries.Find((e) => e.DisplayName.Equals(PlayfabManager.Instance.PlayerCountry));
            _signalOnOwnPositionRefreshed.Dispatch();
        }

        /// <summary>
        /// Holds a country array under Countries; the handler above parses a bare array of
        /// CountryItem instead.
        /// </summary>
        [Serializable]
        public class CountryBoard
        {
            public CountryBoard() { }
            public Leaderboard.CountryItem[] Countries { get; set; }
        }

        /// <summary>
        /// One country row: Country becomes the row's DisplayName and Crowns its StatValue.
        /// </summary>
        [Serializable]
        public class CountryItem
        {
            public CountryItem() { }
            public string Country { get; set; }
            public int Crowns { get; set; }
        }
        
        /// <summary>
        /// Set only by the constructor; they choose which request UpdateFromServer sends.
        /// </summary>
        private bool _bAroundPlayer;
        private bool _bCountries; //should we include the global info about countries
        PlayerLeaderboardEntry _ownEntry;
    }
}
