using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// A card as the player has it: its definition and the player's data of it. There is one per
    /// card ID (GlobalData.LeveledCardsData), which keeps the player's data on the device.
    /// </summary>
    public class Card
    {
        public delegate void PlayerChangeAction(Card card, CardChangeType changeType);

        /// <summary>
        /// Raised on every change of the player's data of this card.
        /// </summary>
        public event PlayerChangeAction OnPlayerChange;

        public CardID CardID { get; private set; }

        public CardData Data { get; private set; }

        public CardDefinition Definition
        {
            get { return Singleton<LeveledCardPresets>.Instance.GetCardDefinition(CardID); }
        }

        /// <summary>
        /// An owned card, or one available in the player's arena (the league the crowns reach,
        /// counted from 1).
        /// </summary>
        public bool Unlocked
        {
            get
            {
                if (Data.Owned)
                {
                    return true;
                }
                int arena = MultiplayerLeaguesManager.Instance.GetLeagueIndexByCrowns(PlayfabManager.Instance.Crowns) + 1;
                return Definition.AvailableFromArena <= arena;
            }
        }

        private Card(CardID cardID)
        {
            CardID = cardID;
            Data = new CardData(this);
            GlobalData.LeveledCardsData.Restore(Data);
        }

        public int GetQuality()
        {
            return CardUpgradeConstants.GetQuality(Definition, Data.Level);
        }

        /// <summary>
        /// The card of the ID, or null for an ID the catalogue does not have.
        /// </summary>
        public static Card GetCachedCard(CardID cardID)
        {
            var cards = GlobalData.LeveledCardsData.Cards;
            Card card;
            if (!cards.TryGetValue(cardID, out card))
            {
                if (Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID) == null)
                {
                    return null;
                }
                card = new Card(cardID);
                cards.Add(cardID, card);
            }
            return card;
        }

        /// <summary>
        /// The card of the string ID (as the server names it), or null for one the catalogue does
        /// not have.
        /// </summary>
        public static Card GetCachedCard(string cardSaveID)
        {
            return GetCachedCard(CardIDUtils.ToEnum(cardSaveID));
        }

        internal void NotifyChange(CardChangeType changeType)
        {
            GlobalData.LeveledCardsData.Store(Data);
            if (OnPlayerChange != null)
            {
                OnPlayerChange(this, changeType);
            }
        }
    }
}
