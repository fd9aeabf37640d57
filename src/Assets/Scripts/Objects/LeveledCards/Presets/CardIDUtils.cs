/*
 * Converts between CardID values and their enum-name strings, and holds default card string IDs.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public class CardIDUtils
    {
        public static string ToStringID(CardID cardEnumId)
        {
            return cardEnumId.ToString();
        }

        /// <summary>
        /// Parsing is case-sensitive. A name not in CardID, or a null or empty string, reaches the
        /// ArgumentException handler, which logs the input and returns Undefined; a numeric string
        /// parses even when no member has that value.
        /// </summary>
        public static CardID ToEnum(string playerStringID)
        {
            try
            {
                return (CardID)System.Enum.Parse(typeof(CardID), playerStringID);
            }
            catch (System.ArgumentException)
            {
                Debug.LogError("Karel je linej " + playerStringID);
            }
            return CardID.Undefined;
        }

        public static string Default = "Barnetta";
        public static string DefaultSecond = "Horvath";
        public static string DefaultTutorial = "Barnetta";
    }
}
