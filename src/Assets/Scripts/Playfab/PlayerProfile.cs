using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// The signed-in player's progress: XP and the level it gives, and the last boss beaten. XP
    /// that raises the level keeps each level reached pending until its level-up is shown
    /// (FirstUnsubscribeLevel, SubscribeLevel).
    /// </summary>
    public class PlayerProfile
    {
        /// <summary>
        /// XP needed to reach each level: index 0 is level 1. Past the last entry the level stays.
        /// </summary>
        private static readonly int[] LevelsXP = { 0, 20, 50, 100, 200, 400, 800, 1500, 3000, 5000 };

        /// <summary>
        /// Reward for reaching each level: index 0 is level 1, which is never reached.
        /// </summary>
        private static readonly int[] LevelRewardCoins = { 0, 100, 150, 200, 300, 400, 500, 750, 1000, 1500 };
        private static readonly int[] LevelRewardDiamonds = { 0, 5, 5, 10, 10, 15, 15, 20, 25, 30 };

        private readonly Signal<int> _signalOnXPChanged = new Signal<int>();
        private readonly Signal<int> _signalOnLevelChanged = new Signal<int>();
        private readonly List<int> _levelsNotShown = new List<int>();
        private int _xp;

        /// <summary>
        /// Dispatched with the new XP.
        /// </summary>
        public Signal<int> SignalOnXPChanged
        {
            get { return _signalOnXPChanged; }
        }

        /// <summary>
        /// Dispatched with the new level.
        /// </summary>
        public Signal<int> SignalOnLevelChanged
        {
            get { return _signalOnLevelChanged; }
        }

        public int Level { get; private set; }

        /// <summary>
        /// Index of the last league boss the player beat; -1 before the first.
        /// </summary>
        public int LastKilledBoss { get; set; }

        /// <summary>
        /// League matches won (or lost) in a row, as the server counts them.
        /// </summary>
        public int WinningStreak { get; set; }
        public int LosingStreak { get; set; }

        public PlayerProfile()
        {
            Level = 1;
            LastKilledBoss = -1;
        }

        public int XP
        {
            get { return _xp; }
            set
            {
                _xp = value;
                int level = GetLevelByXP(value);
                int oldLevel = Level;
                Level = level;
                for (int reached = oldLevel + 1; reached <= level; reached++)
                {
                    _levelsNotShown.Add(reached);
                }
                _signalOnXPChanged.Dispatch(value);
                if (level != oldLevel)
                {
                    _signalOnLevelChanged.Dispatch(level);
                }
            }
        }

        /// <summary>
        /// Takes the XP the server holds, and the level it gives, with no level-up to show.
        /// </summary>
        public void LoadXP(int xp)
        {
            _xp = xp;
            Level = GetLevelByXP(xp);
            _signalOnXPChanged.Dispatch(xp);
            _signalOnLevelChanged.Dispatch(Level);
        }

        public static int GetLevelByXP(int xp)
        {
            int level = 1;
            while (level < LevelsXP.Length && xp >= LevelsXP[level])
            {
                level++;
            }
            return level;
        }

        /// <summary>
        /// How far the XP is from the current level to the next, 0 to 1; 1 at the last level.
        /// </summary>
        public float GetProgressInLevel()
        {
            if (Level >= LevelsXP.Length)
            {
                return 1f;
            }
            int from = LevelsXP[Level - 1];
            int to = LevelsXP[Level];
            return Mathf.Clamp01((float)(_xp - from) / (to - from));
        }

        /// <summary>
        /// The lowest level reached whose level-up has not been shown yet (SubscribeLevel); -1
        /// when there is none.
        /// </summary>
        public int FirstUnsubscribeLevel()
        {
            return _levelsNotShown.Count == 0 ? -1 : _levelsNotShown[0];
        }

        /// <summary>
        /// Takes the level-up of the level as shown.
        /// </summary>
        public void SubscribeLevel(int level)
        {
            _levelsNotShown.Remove(level);
        }

        /// <summary>
        /// The coins and diamonds granted on reaching the level; none past the level table.
        /// </summary>
        public CurrencyAmount[] GetLevelReward(int level)
        {
            if (level < 2 || level > LevelRewardCoins.Length)
            {
                return new CurrencyAmount[0];
            }
            return new[]
            {
                new CurrencyAmount(CurrencyID.Coins, LevelRewardCoins[level - 1]),
                new CurrencyAmount(CurrencyID.Diamonds, LevelRewardDiamonds[level - 1])
            };
        }
    }
}
