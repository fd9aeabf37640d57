using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Data.Cards
{
    /// <summary>
    /// The player's card data for the current run (GlobalData.LeveledCardsData).
    /// </summary>
    public class CardsSO
    {
        /// <summary>
        /// The cards by ID, made on first use (Card.GetCachedCard).
        /// </summary>
        public readonly Dictionary<CardID, Card> Cards = new Dictionary<CardID, Card>();
    }
}
