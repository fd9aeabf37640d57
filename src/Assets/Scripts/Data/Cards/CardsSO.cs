using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Saving;

namespace Assets.Scripts.Data.Cards
{
    /// <summary>
    /// The player's cards (GlobalData.LeveledCardsData). Each card's data is kept in the cards
    /// store on the device, read back when the card is first used in a run and written on every
    /// change.
    /// </summary>
    public class CardsSO
    {
        /// <summary>
        /// The cards by ID, made on first use (Card.GetCachedCard).
        /// </summary>
        public readonly Dictionary<CardID, Card> Cards = new Dictionary<CardID, Card>();

        private readonly JSDataStorage<SavedCards> _storage = new JSDataStorage<SavedCards>("_crd", "cards");

        internal void Restore(CardData data)
        {
            SavedCard saved;
            if (_storage.Data.Cards.TryGetValue(data.CardFullID, out saved))
            {
                data.Restore(saved.Owned, saved.Level, saved.Count, saved.New);
            }
        }

        internal void Store(CardData data)
        {
            _storage.Data.Cards[data.CardFullID] = new SavedCard { Owned = data.Owned, Level = data.Level, Count = data.NumOfCardsOwned, New = data.NewCard };
            _storage.Data.Save();
        }

        public class SavedCards : ASaveObject
        {
            public Dictionary<string, SavedCard> Cards = new Dictionary<string, SavedCard>();

            public override void WriteDefaults()
            {
                Cards.Clear();
            }
        }

        public class SavedCard
        {
            public bool Owned;
            public int Level;
            public int Count;
            public bool New;
        }
    }
}
