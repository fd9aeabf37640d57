using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Data.Cards
{
    /// <summary>
    /// The player's data of one card: owned or not, its level, the copies owned toward the next
    /// level and whether it is new. Each change is announced on the card (Card.OnPlayerChange).
    /// </summary>
    public class CardData
    {
        private static readonly Signal _signalNotifyChange = new Signal();

        /// <summary>
        /// Announces that cards were added to the player's collection.
        /// </summary>
        public static Signal SignalNotifyChange
        {
            get { return _signalNotifyChange; }
        }

        /// <summary>
        /// Raised when a new card is seen, and so no longer new.
        /// </summary>
        public static event Action<CardData> OnNewStateCancle;

        private readonly Card _card;
        private bool _owned;
        private int _level = 1;
        private int _numOfCardsOwned;
        private bool _newCard;

        internal CardData(Card card)
        {
            _card = card;
        }

        /// <summary>
        /// The card's string ID (CardIDUtils).
        /// </summary>
        public string CardFullID
        {
            get { return CardIDUtils.ToStringID(_card.CardID); }
        }

        public bool Owned
        {
            get { return _owned; }
            set
            {
                _owned = value;
                _card.NotifyChange(CardChangeType.Owned);
            }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                _card.NotifyChange(CardChangeType.Level);
            }
        }

        public int NumOfCardsOwned
        {
            get { return _numOfCardsOwned; }
            set
            {
                _numOfCardsOwned = value;
                _card.NotifyChange(CardChangeType.Amount);
            }
        }

        public bool NewCard
        {
            get { return _newCard; }
            set
            {
                bool cancelled = _newCard && !value;
                _newCard = value;
                _card.NotifyChange(CardChangeType.NewState);
                if (cancelled && OnNewStateCancle != null)
                {
                    OnNewStateCancle(this);
                }
            }
        }

        /// <summary>
        /// Sets the saved values without announcing them.
        /// </summary>
        internal void Restore(bool owned, int level, int numOfCardsOwned, bool newCard)
        {
            _owned = owned;
            _level = level;
            _numOfCardsOwned = numOfCardsOwned;
            _newCard = newCard;
        }

        /// <summary>
        /// The data of the card, or null for an ID the catalogue does not have.
        /// </summary>
        public static CardData GetCachedCardData(CardID cardID)
        {
            Card card = Card.GetCachedCard(cardID);
            return card != null ? card.Data : null;
        }
    }
}
