using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards.Stats
{
    /// <summary>
    /// A card's stats at the level the player has it.
    /// </summary>
    [System.Serializable]
    public class PlayerStats
    {
        public int Damage;
        public int Health;
        public int Armor;
        public int Initiative;

        /// <summary>
        /// The stats of the card at the player's current level of it.
        /// </summary>
        public static PlayerStats GetWithCurrentBaseStats(CardID cardID)
        {
            CardUpgradeConstants.FighterLevelStats stats = CardUpgradeConstants.GetFighterLevelStats(cardID, Card.GetCachedCard(cardID).Data.Level);
            return new PlayerStats
            {
                Damage = stats.Damage,
                Health = stats.Health,
                Armor = stats.Armor,
                Initiative = stats.Initiative
            };
        }
    }
}
