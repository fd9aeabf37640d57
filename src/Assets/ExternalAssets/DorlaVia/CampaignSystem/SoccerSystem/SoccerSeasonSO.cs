/*
 * Keeps saved progress for a soccer season: the list of per-match progress objects and the index
 * of the last completion reward claimed. WriteDefaults must run before the match methods, because
 * it is what creates the match list. Changing the claimed index raises OnChangeEvent with
 * ClaimReward, so the owning season can pass the change on.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using JsonDotNet.Extras.Attributes;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    public class SoccerSeasonSO : ASeasonSO
    {
        /// <summary>
        /// Null until WriteDefaults runs or serialized data fills it.
        /// </summary>
        [SerializeField]
        private List<SoccerMatchSO> _matches;
        
        [SerializeField]
        private int _completionRewardClaimed = 0;

        public int CompletionRewardClaimed
        {
            get
            {
                return _completionRewardClaimed;
            }
            set
            {
                SetCompletionRewardClaimed(value);
            }
        }

        #region Setters

        /// <summary>
        /// Setting the value it already holds is ignored, so a repeated value fires no event.
        /// </summary>
        private void SetCompletionRewardClaimed(int value)
        {
            if (value != _completionRewardClaimed)
            {
                _completionRewardClaimed = value;
                if (OnChangeEvent != null)
                    OnChangeEvent(CampaignSOChangeType.ClaimReward);
            }
        }
        
        #endregion

        internal List<SoccerMatchSO> Matches
        {
            get
            {
                return _matches;
            }
        }

        #region JSON

        public override void WriteDefaults()
        {
            base.WriteDefaults();
            _matches = new List<SoccerMatchSO>();
            // Goes through the setter, so a ClaimReward event fires here only if the claimed value
            // was not already 0.
            CompletionRewardClaimed = 0;
        }

        #endregion

        #region Add / Get Match

        /// <summary>
        /// Appends a new match progress entry to the end of the list and returns it; its ID is not
        /// set here.
        /// </summary>
        public override ASeasonMatchSO AddMatch()
        {
            var soccerMatch = new SoccerMatchSO();
            _matches.Add(soccerMatch);
            return soccerMatch;
        }

        /// <summary>
        /// Returns null for an index at or past the count; a negative index still reaches the list
        /// indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        public override ASeasonMatchSO GetMatch(int index)
        {
            if (index < _matches.Count)
                return _matches[index];
            return null;
        }

        /// <summary>
        /// Searches the list in order and returns the first entry with that ID, or null when none
        /// has it.
        /// </summary>
        public override ASeasonMatchSO GetMatch(string matchID)
        {
            for (var i = 0; i < _matches.Count; i++)
            {
                var soccerMatch = _matches[i];
                if (soccerMatch.ID == matchID)
                    return soccerMatch;
            }
            return null;
        }

        public override int GetMatchCount()
        {
            return _matches.Count;
        }

        #endregion
    }
}
