using System;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// One card of a team as it enters a match: which card, at which level, and whether its special
    /// abilities are left out (the tutorial does so).
    /// </summary>
    [Serializable]
    public class LevelCardSetup
    {
        public CardID CardID;
        public int Level;
        public bool IgnoreAbility;
    }
}
