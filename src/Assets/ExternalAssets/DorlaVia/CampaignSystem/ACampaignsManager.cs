using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Playfab;
using Newtonsoft.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem
{
    /// <summary>
    /// Holds a campaign's seasons in order, finds seasons and matches by ID, tells which match is
    /// the current one and which comes next, and relays the seasons' changes. The seasons are
    /// initialized before Start, which links the manager to them.
    /// </summary>
    public abstract class ACampaignsManager : MonoBehaviour
    {
        public List<ASeason> Seasons = new List<ASeason>();

        /// <summary>
        /// Every change of a season, as the manager receives it.
        /// </summary>
        public event Action<CampaignGlobalChangeType> OnDataChangeEvent;

        /// <summary>
        /// A season picked to be shown (its ID).
        /// </summary>
        public readonly Signal<string> SignalOnSeasonSelected = new Signal<string>();

        /// <summary>
        /// A request to play a match (season and match IDs): once linked, the manager starts it.
        /// </summary>
        public readonly Signal<string, string> SignalOnMatchSelected = new Signal<string, string>();

        private string _latestSeasonID;
        private string _latestMatchID;
        private bool _needsSave;

        public abstract bool StartMatch(string seasonID, string matchID);

        /// <summary>
        /// Links the manager to its seasons and their matches' unlock requirements, and starts the
        /// matches asked for on SignalOnMatchSelected.
        /// </summary>
        protected virtual void Start()
        {
            foreach (ASeason season in Seasons)
            {
                season.GlobalChangeSignal.AddListener(OnCampaignGlobalChange);
                for (int i = 0; i < season.GetNumOfMatches(); i++)
                {
                    season.GetSeasonMatch(i).LinkRequirements(this);
                }
            }

            SignalOnMatchSelected.AddListener(OnMatchSelected);
            GetCurrentMatch(out _latestSeasonID, out _latestMatchID);
        }

        private void OnMatchSelected(string seasonID, string matchID)
        {
            StartMatch(seasonID, matchID);
        }

        /// <summary>
        /// A change of a season: the progress needs saving and the listeners hear of it.
        /// </summary>
        protected virtual void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            _needsSave = true;
            if (OnDataChangeEvent != null)
            {
                OnDataChangeEvent(changeType);
            }
        }

        /// <summary>
        /// Null when no season has this ID.
        /// </summary>
        public ASeason GetSeason(string seasonID)
        {
            return Seasons.Find(s => s.UniqueID.Value == seasonID);
        }

        /// <summary>
        /// Null when the index is out of range.
        /// </summary>
        public ASeason GetSeason(int index)
        {
            return index >= 0 && index < Seasons.Count ? Seasons[index] : null;
        }

        /// <summary>
        /// -1 when no season has this ID.
        /// </summary>
        public int GetSeasonIndex(string seasonID)
        {
            return Seasons.FindIndex(s => s.UniqueID.Value == seasonID);
        }

        /// <summary>
        /// Null when either ID does not resolve.
        /// </summary>
        public ASeasonMatch GetSeasonMatch(string seasonID, string matchID)
        {
            ASeason season = GetSeason(seasonID);
            return season != null ? season.GetSeasonMatch(matchID) : null;
        }

        /// <summary>
        /// The current match is the last unlocked one, seasons and matches taken in order. Returns
        /// false, with null IDs, when every match is locked.
        /// </summary>
        public bool GetCurrentMatch(out string seasonID, out string matchID)
        {
            seasonID = null;
            matchID = null;
            foreach (ASeason season in Seasons)
            {
                for (int i = 0; i < season.GetNumOfMatches(); i++)
                {
                    ASeasonMatch match = season.GetSeasonMatch(i);
                    if (!match.IsLocked)
                    {
                        seasonID = season.UniqueID.Value;
                        matchID = match.UniqueID.Value;
                    }
                }
            }

            return matchID != null;
        }

        /// <summary>
        /// The ID of the last season, in order, whose first match is unlocked; null when none is.
        /// </summary>
        public string GetLastUnlockedSeasonID()
        {
            ASeason season = Seasons.FindLast(s => s.IsUnlocked);
            return season != null ? season.UniqueID.Value : null;
        }

        /// <summary>
        /// The ID of the first season with a reward to claim; null when none has one.
        /// </summary>
        public string GetSeasonIDWithClaimableReward()
        {
            ASeason season = Seasons.Find(s => s.HasClaimableReward());
            return season != null ? season.UniqueID.Value : null;
        }

        /// <summary>
        /// The stars won in a played match: more stars than it had are kept, its season tells of
        /// them, and a match they unlock becomes the current one.
        /// </summary>
        public void SetMatchStars(string seasonID, string matchID, int stars)
        {
            ASeason season = GetSeason(seasonID);
            ASeasonMatch match = season != null ? season.GetSeasonMatch(matchID) : null;
            if (match == null || stars <= match.GetNumberOfUnlockedStars())
            {
                return;
            }

            match.MatchSO.UnlockedStars = stars;
            season.DispatchGlobalChangeSignal(CampaignGlobalChangeType.SeasonStars);
            RefreshLatestMatchProperties();
        }

        /// <summary>
        /// The match after the given one: the next in its season, else the first of the next season
        /// that has matches. When there is none, it is locked, or the given match is unknown, the
        /// given IDs come back.
        /// </summary>
        public void GetNextMatch(string seasonID, string matchID, out string nextSeasonID, out string nextMatchID)
        {
            nextSeasonID = seasonID;
            nextMatchID = matchID;

            int seasonIndex = GetSeasonIndex(seasonID);
            int matchIndex = seasonIndex >= 0 ? Seasons[seasonIndex].GetCampaignMatchIndex(matchID) : -1;
            if (matchIndex < 0)
            {
                return;
            }

            ASeason nextSeason = Seasons[seasonIndex];
            int nextIndex = matchIndex + 1;
            while (nextIndex >= nextSeason.GetNumOfMatches())
            {
                seasonIndex++;
                if (seasonIndex >= Seasons.Count)
                {
                    return;
                }

                nextSeason = Seasons[seasonIndex];
                nextIndex = 0;
            }

            ASeasonMatch nextMatch = nextSeason.GetSeasonMatch(nextIndex);
            if (!nextMatch.IsLocked)
            {
                nextSeasonID = nextSeason.UniqueID.Value;
                nextMatchID = nextMatch.UniqueID.Value;
            }
        }

        /// <summary>
        /// Finds the latest match again (the current one). When a newer match has been reached, its
        /// season announces a MatchUnlock change.
        /// </summary>
        public void RefreshLatestMatchProperties()
        {
            string seasonID;
            string matchID;
            GetCurrentMatch(out seasonID, out matchID);
            if (seasonID == _latestSeasonID && matchID == _latestMatchID)
            {
                return;
            }

            _latestSeasonID = seasonID;
            _latestMatchID = matchID;
            ASeason season = GetSeason(seasonID);
            if (season != null)
            {
                OnCampaignGlobalChange(season, CampaignGlobalChangeType.MatchUnlock);
            }
        }

        /// <summary>
        /// After a change, stores the saved state of every season's matches on the server, each
        /// season under its ID.
        /// </summary>
        public void SaveIfNeeded()
        {
            if (!_needsSave)
            {
                return;
            }

            var progress = new Dictionary<string, string>();
            foreach (ASeason season in Seasons)
            {
                var matches = new List<ASeasonMatchSO>();
                for (int i = 0; i < season.GetNumOfMatches(); i++)
                {
                    matches.Add(season.GetSeasonMatch(i).MatchSO);
                }

                progress[season.UniqueID.Value] = JsonConvert.SerializeObject(matches);
            }

            PlayfabManager.Instance.SaveCampaignProgress(progress);
            _needsSave = false;
        }
    }
}
