using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private readonly Signal _signalOnInventoryLoaded = new Signal();

        /// <summary>
        /// Dispatched when the player's card inventory has been loaded from the server.
        /// </summary>
        public Signal SignalOnInventoryLoaded
        {
            get { return _signalOnInventoryLoaded; }
        }

        /// <summary>
        /// Asks the server to upgrade the card for the coin price (cloud script "UpgradeCard").
        /// </summary>
        public void UpgradeCardOnServer(Card card, long coinPrice)
        {
            ExecuteCloudScript("UpgradeCard", new Dictionary<string, object>
            {
                { "ItemId", CardIDUtils.ToStringID(card.CardID) },
                { "Price", coinPrice }
            });
        }

        /// <summary>
        /// Asks the server to evolve the card for the coin price: the given copies of its evolution
        /// are added (cloud script "EvolveCard").
        /// </summary>
        public void EvolveCard(CardID cardID, int evolutionCards, long coinPrice)
        {
            ExecuteCloudScript("EvolveCard", new Dictionary<string, object>
            {
                { "ItemId", CardIDUtils.ToStringID(cardID) },
                { "Count", evolutionCards },
                { "Price", coinPrice }
            });
        }
    }
}
