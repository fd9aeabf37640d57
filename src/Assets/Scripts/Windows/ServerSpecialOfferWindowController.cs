/*
 * Picks the offer once when the window opens, then reads its running timer every frame. The
 * context is used when it is a ServerSpecialOffer; otherwise the first entry of AvailableOffers is
 * used. With no offers the window shows no offer and buying is disabled. Update looks the timer up
 * by the offer ID among PSLTimerManager's server-offer timers.
 */
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Utils;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Window of a timed offer the server makes (the one given, or the first available): its
    /// multiplier, length and price, the time left on its timer, and a button that buys it.
    /// </summary>
    public class ServerSpecialOfferWindowController : PuppetBaseWindowController
    {
        public CoinsIncomeOfferDisplay OfferDisplay;
        public TextMeshProUGUI TimeText;
        public Button BuyButton;
        public Button CloseButton;

        private ServerSpecialOfferManager.ServerSpecialOffer _offer;

        private void OnEnable()
        {
            // Listeners are added on enable and removed on disable, so reopening the window never
            // stacks duplicate handlers.
            BuyButton.onClick.AddListener(OnBuyClick);
            CloseButton.onClick.AddListener(OnCloseClick);
        }

        private void OnDisable()
        {
            BuyButton.onClick.RemoveListener(OnBuyClick);
            CloseButton.onClick.RemoveListener(OnCloseClick);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            var offers = ServerSpecialOfferManager.Instance.AvailableOffers;
            _offer = context as ServerSpecialOfferManager.ServerSpecialOffer ?? (offers.Count > 0 ? offers[0] : null);
            if (_offer != null)
            {
                OfferDisplay.SetOffer(_offer);
            }
            BuyButton.interactable = _offer != null;
            // Called directly so the time text is correct before the first frame.
            Update();
        }

        private void Update()
        {
            var timer = _offer != null ? PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(_offer.ID) : null;
            // Three dashes are shown while there is no offer or no running timer for it.
            TimeText.text = timer != null ? DateTimeHelper.TimeToStringHighest2(timer.GetRemainingTimeInSeconds()) : "---";
        }

        private void OnBuyClick()
        {
            // Reachable only with an offer, since BuyButton is non-interactable otherwise; the
            // window closes right after the purchase call.
            PlayfabManager.Instance.BuySpecialOffer(_offer.ID);
            CloseWindow();
        }

        private void OnCloseClick()
        {
            CloseWindow();
        }
    }
}
