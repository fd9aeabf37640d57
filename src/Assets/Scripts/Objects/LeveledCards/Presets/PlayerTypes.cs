/*
 * Enums for a player's attack pattern, position class and rarity, plus a helper that turns a
 * rarity into a lowercase string.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    /// <summary>
    /// GetQualityScoreAlt multiplies attack by 3 for Splash and by 4 for All; Single keeps the base
    /// value.
    /// </summary>
    public enum PlayerAttackType
    {
        Single,
        Splash,
        All
    }

    public enum PlayerClassTag
    {
        Attacker,
        Defender,
        Midfielder,
        Goalkeeper
    }

    public class PlayerGroupTagUtils
    {
        /// <summary>
        /// Returns the lowercase rarity name, and "undefined" instead of throwing for any value
        /// outside the four members, such as a cast integer.
        /// </summary>
        public static string TagToString(PlayerRarityTag tag)
        {
            switch (tag)
            {
                case PlayerRarityTag.Common:
                    return "common";
                case PlayerRarityTag.Rare:
                    return "rare";
                case PlayerRarityTag.Epic:
                    return "epic";
                case PlayerRarityTag.Legendary:
                    return "legendary";
                default:
                    return "undefined";
            }
        }
    }

    public enum PlayerRarityTag
    {
        Common,
        Rare,
        Epic,
        Legendary
    }
}
