using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    /// <summary>
    /// A season of a campaign: its matches in order, their saved state and the signals that tell of
    /// its changes. Initialize gives each match its saved state.
    /// </summary>
    [Serializable]
    public abstract class ASeason : ScriptableObject
    {
        public UniqueID UniqueID = new UniqueID();
        public string SeasonName;
        public Sprite SeasonIcon;

        [NonSerialized]
        private List<ASeasonMatch> _matches = new List<ASeasonMatch>();

        private readonly Signal<ASeason, CampaignChangeType> _changeSignal = new Signal<ASeason, CampaignChangeType>();
        private readonly Signal<ASeason, CampaignGlobalChangeType> _globalChangeSignal = new Signal<ASeason, CampaignGlobalChangeType>();

        protected abstract ISeasonSO SeasonSO { get; }

        /// <summary>
        /// Changes of this season alone.
        /// </summary>
        public Signal<ASeason, CampaignChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }

        /// <summary>
        /// Changes that concern the whole campaign; the campaign manager listens to them.
        /// </summary>
        public Signal<ASeason, CampaignGlobalChangeType> GlobalChangeSignal
        {
            get { return _globalChangeSignal; }
        }

        /// <summary>
        /// Subclasses create SeasonSO before calling this. Each match gets a new saved state under
        /// its ID.
        /// </summary>
        public virtual void Initialize(List<ASeasonMatch> matches)
        {
            _matches = matches;
            foreach (ASeasonMatch match in _matches)
            {
                ASeasonMatchSO matchSO = SeasonSO.AddMatch();
                matchSO.WriteDefaults();
                matchSO.ID = match.UniqueID.Value;
                match.MatchSO = matchSO;
            }
        }

        /// <summary>
        /// A season is open once its first match is unlocked.
        /// </summary>
        public bool IsUnlocked
        {
            get
            {
                ASeasonMatch first = GetFirstMatch();
                return first != null && !first.IsLocked;
            }
        }

        /// <summary>
        /// 0 before Initialize.
        /// </summary>
        public int GetNumOfMatches()
        {
            return _matches.Count;
        }

        public ASeasonMatch GetSeasonMatch(int index)
        {
            return _matches[index];
        }

        /// <summary>
        /// Null when the season has no match with this ID.
        /// </summary>
        public ASeasonMatch GetSeasonMatch(string matchID)
        {
            return _matches.Find(m => m.UniqueID.Value == matchID);
        }

        /// <summary>
        /// Null when the season has no matches.
        /// </summary>
        public ASeasonMatch GetFirstMatch()
        {
            return _matches.Count > 0 ? _matches[0] : null;
        }

        /// <summary>
        /// The match's position in the season, or -1 when the season has no match with this ID.
        /// </summary>
        public int GetCampaignMatchIndex(string matchID)
        {
            return _matches.FindIndex(m => m.UniqueID.Value == matchID);
        }

        public int GetNumOfUnlockedStars()
        {
            return SeasonSO != null ? SeasonSO.NumOfUnlockedStars() : 0;
        }

        public virtual bool HasClaimableReward()
        {
            return false;
        }

        public void DispatchChangeSignal(CampaignChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }

        public void DispatchGlobalChangeSignal(CampaignGlobalChangeType changeType)
        {
            _globalChangeSignal.Dispatch(this, changeType);
        }
    }
}
