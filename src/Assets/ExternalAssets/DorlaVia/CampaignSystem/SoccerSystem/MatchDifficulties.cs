/*
 * Maps a match level to a difficulty multiplier, with values for the second and third levels that
 * can be set in data.
 */
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class MatchDifficulties
    {
        public float Match2Mod = 1.25f;
        public float Match3Mod = 1.5f;

        /// <summary>
        /// Level 1 gives 1.0 and level 2 gives Match2Mod; every other value, including 0, negatives
        /// and 4 or more, falls to Match3Mod, so level 5 returns 1.5 by default.
        /// </summary>
        public float GetMultiplierForLevel(int matchLevel)
        {
            switch (matchLevel)
            {
                case 1:
                    return 1.0f;
                case 2:
                    return Match2Mod;
                default:
                    return Match3Mod;
            }
        }
    }
}
