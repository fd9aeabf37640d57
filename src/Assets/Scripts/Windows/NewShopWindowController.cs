using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Utils.Analytics;
using DorlaVia.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The shop: one page per tab, chosen with the tab buttons. It opens on the tab given as
    /// context; its offers page shows the running special offer and the card offers while there
    /// are any.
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
        /// The tabs' buttons and pages, in the order of Tab.
        /// </summary>
        public ShopTabButton[] TabButtons = new ShopTabButton[0];
        public GameObject[] TabPages = new GameObject[0];

        public GameObject CardOffersPanel;

        public ShopSpecialOfferDisplay SpecialOfferDisplay;
        public PurchaseButton SpecialOfferPurchaseButton;

        protected internal override void InitializeWindow()
        {
            for (int i = 0; i < TabButtons.Length; i++)
            {
                var tab = (Tab) i;
                TabButtons[i].OnClickEvent = () => SelectTab(tab, true);
            }
            if (OfferManager.Instance != null)
            {
                OfferManager.Instance.Shop = this;
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            SelectTab(context is Tab ? (Tab) context : Tab.Diamonds, false);
            UpdateOffer();
        }

        /// <summary>
        /// Shows the tab's page; logShow logs the tab as shown (a change of tab inside the shop).
        /// </summary>
        public void SelectTab(Tab tab, bool logShow)
        {
            for (int i = 0; i < TabPages.Length; i++)
            {
                TabPages[i].SetActive(i == (int) tab);
            }
            for (int i = 0; i < TabButtons.Length; i++)
            {
                TabButtons[i].SetState(i == (int) tab);
            }
            if (logShow)
            {
                GAWrapper.Instance.LogShopScreenShow(tab.ToString(), "Shop");
            }
        }

        public void UpdateOffer()
        {
            var offerManager = OfferManager.Instance;
            if (CardOffersPanel != null)
            {
                var offers = offerManager != null ? offerManager.cardOffers : null;
                CardOffersPanel.SetActive(offers != null && offers.Count > 0);
            }
            if (SpecialOfferDisplay != null)
            {
                var offer = offerManager != null && offerManager.RewardTimerRunning ? offerManager.GetActualOffer() : null;
                if (offer != null && GlobalData.ApplicationData.BoughtOffersList.Contains(offer.ID))
                {
                    offer = null;
                }
                SpecialOfferDisplay.gameObject.SetActive(offer != null);
                if (offer != null)
                {
                    SpecialOfferDisplay.SetReward(offer);
                    SpecialOfferPurchaseButton.ProductID = offer.ID;
                }
            }
        }

        /// <summary>
        /// The special offer's purchase button's validation result: a bought pack is recorded as the
        /// special offer window records it, and is no longer sold here.
        /// </summary>
        public void OnSpecialOfferValidationResult(Product product, bool successful, string errorMessage)
        {
            if (successful)
            {
                GlobalData.ApplicationData.BoughtOffersList.Add(SpecialOfferPurchaseButton.ProductID);
                OfferManager.Instance.AddLastBoughtTimestamp(true);
                UpdateOffer();
            }
        }
    }
}
