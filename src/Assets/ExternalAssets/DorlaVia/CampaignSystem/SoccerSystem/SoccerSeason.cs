/*
 * Describes a soccer campaign season, covering its background, country, minion opponents, rewards,
 * quality range and list of matches, and owns a SoccerSeasonSO that holds its progress. Initialize
 * must run before any progress is used: it stores the matches, creates the progress object with
 * defaults, tags it with the season's unique ID and subscribes to its change event. Changes in
 * that object are then passed on as both season and global campaign signals. HasClaimableReward
 * and ResetProgress read and reset this same progress object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.SoccerMatchManager;
using JsonDotNet.Extras.Attributes;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerSeason : ASeason
    {
        #region Members

        /// <summary>
        /// Not saved with the season data; it exists only after Initialize has run.
        /// </summary>
        [NonSerialized]
        private SoccerSeasonSO _soccerSeasonSO;

        public Assets.Scripts.Data.Campaign.CampaignBackgroundID Background;

        public MatchStarsPreset MatchStarsPreset;

        public string Country;

        [Header("Opponents")]
        public CampaignOpponent[] Minions;

        [Header("Rewards")]
        public MultiReward MatchReward;
        public MultiReward RepeatReward;
        public ChestID[] CompletionRewards;

        public float StartingQuality;
        public float ExpectedQuality;

        /// <summary>
        /// Replaced as a whole by Initialize, so the serialized contents do not survive that call.
        /// </summary>
        [SerializeField]
        protected List<SoccerMatch> Matches = new List<SoccerMatch>();

        #endregion

        #region Properties

        /// <summary>
        /// Returns -1 before Initialize has run, and writes made then are silently dropped.
        /// </summary>
        public int LastRewardClaimed
        {
            get
            {
                if (_soccerSeasonSO != null)
                    return _soccerSeasonSO.CompletionRewardClaimed;
                return -1;
            }
            set
            {
                if (_soccerSeasonSO != null)
                    _soccerSeasonSO.CompletionRewardClaimed = value;
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Cast&lt;SoccerMatch&gt; throws InvalidCastException if any entry is not a SoccerMatch.
        /// The progress object is set up before base.Initialize runs, so SeasonSO is not null
        /// within that call.
        /// </summary>
        public override void Initialize(List<ASeasonMatch> matches)
        {
            Matches = matches.Cast<SoccerMatch>().ToList();

            _soccerSeasonSO = new SoccerSeasonSO();
            _soccerSeasonSO.WriteDefaults();

            _soccerSeasonSO.ID = UniqueID.Value;
            _soccerSeasonSO.OnChangeEvent += OnCampaignSOChange;

            base.Initialize(matches);
        }

        protected override ISeasonSO SeasonSO
        {
            get
            {
                return _soccerSeasonSO;
            }
        }

        #endregion

        #region Helper Methods

        public SoccerMatch GetSoccerSeasonMatch(string matchID)
        {
            return (SoccerMatch) GetSeasonMatch(matchID);
        }

        #endregion
        
        #region Overrides

        /// <summary>
        /// True when completion rewards exist, not all of them are claimed, and the unlocked star
        /// count reaches the requirement the manager gives for the current LastRewardClaimed index.
        /// For example, with three rewards and LastRewardClaimed at 1, at least GetRewardStarReq(1)
        /// unlocked stars are needed.
        /// </summary>
        public override bool HasClaimableReward()
        {
            return (CompletionRewards != null && LastRewardClaimed < CompletionRewards.Length
                && !(SeasonSO.NumOfUnlockedStars() < SoccerCampaignsManager.Instance.GetRewardStarReq(LastRewardClaimed)));
        }

        #endregion

        #region Reset

        /// <summary>
        /// Does nothing unless the progress object is a SoccerSeasonSO; otherwise it resets the
        /// season progress under SeasonName and then each match progress entry.
        /// </summary>
        public void ResetProgress()
        {
            if (SeasonSO is SoccerSeasonSO)
            {
                var seasonSO = (SoccerSeasonSO) SeasonSO;
                seasonSO.Reset(SeasonName);
                foreach (var matchSO in seasonSO.Matches)
                {
                    matchSO.Reset();
                }
            }
        }

        #endregion

        #region Campaign delegates

        /// <summary>
        /// Converts the progress change into a campaign change type, raises it on this season, then
        /// converts it again and raises it globally.
        /// </summary>
        private void OnCampaignSOChange(CampaignSOChangeType changeType)
        {
            var campaignChangeType = changeType.ToCampaignType();
            DispatchChangeSignal(campaignChangeType);
            DispatchGlobalChangeSignal(campaignChangeType.ToCampaignGlobalType());
        }

        /// <summary>
        /// Raises only the global signal for a reward change; no season-level signal is sent.
        /// </summary>
        private void OnCampaignRewardsChange(SeasonReward reward, CampaignRewardChangeType changeType)
        {
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }

        #endregion
    }
}
