/*
 * A serializable value type holds one AI opponent's tuning: a dynamic modifier range, defensive
 * behavior when ahead, and a level. AIBoostIncrement and MatchThreshold are static, so all presets
 * share them.
 */
using System;

namespace Assets.Scripts.Objects.Player
{
    [Serializable]
    public struct AIPreset
    {
        public float MinDynamicMod;
        public float MaxDynamicMod;
        public bool DefensiveWhenWinning;
        public int DefensiveDifference;
        public int Level;

        public static float AIBoostIncrement = 3f;

        public static int MatchThreshold = 5;

        public AIPreset(float minDynamicMod, float maxDynamicMod, bool defensiveWhenWinning, int defensiveDifference, int level)
        {
            MinDynamicMod = minDynamicMod;
            MaxDynamicMod = maxDynamicMod;
            DefensiveWhenWinning = defensiveWhenWinning;
            DefensiveDifference = defensiveDifference;
            Level = level;
        }

        /// <summary>
        /// The default gives a modifier range of 1 to 1.25, defensive play at a difference of 1,
        /// and level 0.
        /// </summary>
        public static AIPreset Default()
        {
            return new AIPreset(1f, 1.25f, true, 1, 0);
        }

        public AIPreset Copy()
        {
            return new AIPreset(
                MinDynamicMod,
                MaxDynamicMod,
                DefensiveWhenWinning,
                DefensiveDifference,
                Level
            );
        }
    }
}
