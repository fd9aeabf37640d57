using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// A number of copies of one card, as a reward gives them.
    /// </summary>
    [System.Serializable]
    public class CardAmount
    {
        public CardID CardID;
        public int Amount;

        public CardAmount(CardID cardID, int amount)
        {
            CardID = cardID;
            Amount = amount;
        }

        /// <summary>
        /// Adds the amount to the list's entry of the same card, or as a new entry.
        /// </summary>
        public static void AddCardAmount(ref List<CardAmount> cardAmounts, CardAmount cardAmount)
        {
            CardAmount listed = cardAmounts.Find(c => c.CardID == cardAmount.CardID);
            if (listed != null)
            {
                listed.Amount += cardAmount.Amount;
            }
            else
            {
                cardAmounts.Add(new CardAmount(cardAmount.CardID, cardAmount.Amount));
            }
        }

        public static void AddCardAmount(ref List<CardAmount> cardAmounts, CardID cardID, int amount)
        {
            AddCardAmount(ref cardAmounts, new CardAmount(cardID, amount));
        }
    }
}
