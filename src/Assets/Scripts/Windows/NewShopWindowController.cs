using Assets.Scripts.Data.Offers;
using UnityEngine;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The shop: one page per tab. It opens on the tab given as context, and its offers page shows
    /// the card offers while there are any.
    /// </summary>
    public class NewShopWindowController : Extensions.PuppetBaseWindowController
    {
        public enum Tab
        {
            Diamonds,
            Coins,
            Offers,
            Chests
        }

        /// <summary>
        /// The tabs' pages, in the order of Tab.
        /// </summary>
        public GameObject[] TabPages = new GameObject[0];

        public GameObject CardOffersPanel;

        protected internal override void PrepareToOpenWindow(object context)
        {
            var tab = context is Tab ? (Tab) context : Tab.Diamonds;
            for (int i = 0; i < TabPages.Length; i++)
            {
                if (TabPages[i] != null)
                {
                    TabPages[i].SetActive(i == (int) tab);
                }
            }
            UpdateOffer();
        }

        public void UpdateOffer()
        {
            if (CardOffersPanel != null)
            {
                var offers = OfferManager.Instance != null ? OfferManager.Instance.cardOffers : null;
                CardOffersPanel.SetActive(offers != null && offers.Count > 0);
            }
        }
    }
}
