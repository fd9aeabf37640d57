/*
 * Describes one soccer campaign match: its opponent, opponent cards, difficulty multipliers,
 * quality, level objects and AI preset. Per-match progress lives in a SoccerMatchSO reached
 * through the base MatchSO field, and AlreadyPlayed reads and writes that progress object, so
 * MatchSO must be set before it is used.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using JsonDotNet.Extras.Attributes;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerMatch : ASeasonMatch
    {
        #region Properties

        public string OpponentName;
        public CampaignOpponent[] OpponentCards;
        public MatchDifficulties Difficulties;
        /// <summary>
        /// Defaults to 100 when the data does not set it.
        /// </summary>
        public int OpponentQuality = 100;
        public List<LevelObjectID> LevelObjects = new List<LevelObjectID>();
        public AIPreset AIPreset = AIPreset.Default();

        /// <summary>
        /// Forwards to CustomMatchSO; with no progress object attached, the access throws a
        /// NullReferenceException.
        /// </summary>
        public bool AlreadyPlayed
        {
            get
            {
                return CustomMatchSO.AlreadyPlayed;
            }
            set
            {
                CustomMatchSO.AlreadyPlayed = value;
            }
        }

        #endregion

        #region MatchSO

        /// <summary>
        /// A typed view of the base MatchSO: reading throws InvalidCastException if MatchSO holds
        /// another kind of object, and setting stores the value straight into MatchSO.
        /// </summary>
        [SerializeField]
        public SoccerMatchSO CustomMatchSO
        {
            get
            {
                return (SoccerMatchSO) MatchSO;
            }
            set
            {
                MatchSO = value;
            }
        }

        #endregion
    }
}
