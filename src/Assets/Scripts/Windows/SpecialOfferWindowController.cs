/*
 * Shows a timed in-app purchase offer built from a RewardPack passed as context.
 * PrepareToOpenWindow stores the pack, replaces reward amounts with the values from the currency
 * bundle info, starts the shared offer timer if it is not running, and fills the title, discount,
 * items and purchase button. While enabled, the window listens to the shared timer for countdown
 * text and expiry, and to its close and purchase buttons. It closes by propagating the
 * SpecialOffer game event when a purchase is validated, when close is clicked, or when the timer
 * expires before the buy button was pressed.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using I2.Loc;
using DorlaVia.Purchasing;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Event;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class SpecialOfferWindowController : Extensions.PuppetBaseWindowController
    {
        /// <summary>
        /// Event ID sent with every PropagateGameEvent call from this window, whether the offer was
        /// bought, dismissed or expired.
        /// </summary>
        public static string SpecialOfferEventID = "SpecialOffer";

        public OfferItem Item1;

        public OfferItem Item2;

        public Localize       Title;
        public TextMeshProUGUI TimeText;
        public TextMeshProUGUI PercentualDiscount;

        public Button CloseButton;
        public Button PurchaseButton;

        public PurchaseButton  IAPPurchaseButton;

        public DorlaVia.I2Utils.I2TermSelector StarterPackTerm;

        public DorlaVia.I2Utils.I2TermSelector SpecialOfferTerm;

        /// <summary>
        /// Set from the open context; a null context leaves it as it was, which is null if no pack
        /// was ever passed.
        /// </summary>
        private RewardPack _rewardPack;

        /// <summary>
        /// Set by the buy button click and cleared on enable; while true, timer expiry no longer
        /// closes the window.
        /// </summary>
        private bool _purchaseMade;

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            // Records the app-open count at which the offer was last shown and saves the
            // application data straight away.
            Data.GlobalData.ApplicationData.SpecialOfferLastShown = Data.GlobalData.ApplicationData.AppOpenCount;
            Data.GlobalData.ApplicationDS.Save();

            // The pack is null when the window opened with no context before any pack was set, so
            // the analytics call is skipped then.
            if (_rewardPack != null)
            {
                Singleton<Utils.Analytics.GAWrapper>.Instance.LogSpecialOfferShow(_rewardPack.ID);
            }

            FirebaseManager.LogNewScreen(
                WindowID.SpecialOfferWindow.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnEnable()
        {
            _purchaseMade = false;
            // The timer is a static shared reference, so these listeners have to be removed in
            // OnDisable or a closed window would keep getting its signals.
            Data.Offers.OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.AddListener(UpdateTimeCounter);
            Data.Offers.OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseClick);
            }

            if (PurchaseButton != null)
            {
                PurchaseButton.onClick.AddListener(OnPurchaseClick);
            }
        }

        private void OnDisable()
        {
            if (Data.Offers.OfferManager.SpecialOfferTimerRef != null)
            {
                Data.Offers.OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.RemoveListener(UpdateTimeCounter);
                Data.Offers.OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClick);
            }

            if (PurchaseButton != null)
            {
                PurchaseButton.onClick.RemoveListener(OnPurchaseClick);

                // Purchase controls are switched off on every disable and only switched on again
                // by FillRewards, so a reopened window cannot buy until a pack has been filled in.
                PurchaseButton.interactable = false;
            }

            if (IAPPurchaseButton != null)
            {
                IAPPurchaseButton.enabled = false;
            }
        }

        /// <summary>
        /// Receives the store validation outcome; a failure is ignored and leaves the window open.
        /// On success the SpecialOffer event carries the pack's AfterPurchaseReturn screen as
        /// referrer before the window closes.
        /// </summary>
        public void OnValidationResult(Product product, bool successful, string errorMessage)
        {
            if (successful)
            {
                // The pack is not offered again until OfferManager releases it.
                Data.GlobalData.ApplicationData.BoughtOffersList.Add(_rewardPack.ID);
                Singleton<Data.Offers.OfferManager>.Instance.AddLastBoughtTimestamp(true);
                var eventID = SpecialOfferEventID;
                var rewardReferer = ScreenUtils.ToStringID(_rewardPack.AfterPurchaseReturn);
                PropagateGameEvent(eventID, true, rewardReferer);

                CloseWindow();
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                // The context must be a RewardPack; any other type throws InvalidCastException
                // here.
                _rewardPack = (RewardPack) context;
            }
            else
            {
                // we need this, because windows is locked again when gandler load data
                if (Singleton<Data.Offers.OfferManager>.Instance.RewardTimerRunning)
                {
                    // With no pack to show, a timer still running from an earlier offer is ended
                    // rather than left counting.
                    Data.Offers.OfferManager.SpecialOfferTimerRef.ExpireTimer();
                }

                return;
            }

            var bundleInfo = Currency.Instance.GetBundleInfo(_rewardPack.ID);
            // A count mismatch is only logged; the loop below still updates each reward that
            // matches by currency ID.
            if (_rewardPack.Rewards.Length != bundleInfo.ContentCurrencies.Count)
            {
                Debug.LogError("Bundle have on local less different count currencies tehen on server. Bundle " + _rewardPack.ID);
            }

            for (int i = 0; i < _rewardPack.Rewards.Length; i++)
            {
                // Example: a local reward of 100 of a currency whose bundle entry holds 150
                // becomes 150; a reward with no matching bundle entry keeps its local value.
                var currency = bundleInfo.ContentCurrencies.Find(x => x.ID == _rewardPack.Rewards[i].CurrencyAmount.ID);
                if (currency != null)
                {
                    _rewardPack.Rewards[i].CurrencyAmount.Value = currency.Value;
                }
            }

            // The timer starts only once, so reopening the offer while it runs keeps the original
            // deadline instead of restarting the HourDuration countdown.
            if (!Singleton<Data.Offers.OfferManager>.Instance.RewardTimerRunning)
            {
                Data.Offers.OfferManager.SpecialOfferTimerRef.RunTimer(_rewardPack.HourDuration, _rewardPack.ID);
            }

            FillRewards();
        }

        private void FillRewards()
        {
            // Any pack type other than SpecialOffer gets the starter-pack title.
            if (_rewardPack.Type == RewardPack.RewardPackType.SpecialOffer)
            {
                Title.SetTerm(SpecialOfferTerm.Term);
            }
            else
            {
                Title.SetTerm(StarterPackTerm.Term);
            }

            // The IAP button sells the product whose ID is the pack ID, the same ID used for the
            // bundle lookup and the bought list.
            IAPPurchaseButton.ProductID = _rewardPack.ID;
            IAPPurchaseButton.enabled = true;
            PurchaseButton.interactable = true;

            if (PercentualDiscount != null)
            {
                // Example: a PercentDiscount of 40 is shown as "-40%".
                PercentualDiscount.text = "-" + _rewardPack.PercentDiscount + "%";
            }

            // Item1 shows the first reward and Item2 the second; rewards past index 1 are not
            // shown.
            if (Item1 != null && _rewardPack.Rewards[0] != null)
            {
                Item1.InitializeItem(_rewardPack.Rewards[0]);
            }

            if (Item2 != null && _rewardPack.Rewards[1] != null)
            {
                Item2.InitializeItem(_rewardPack.Rewards[1]);
            }
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.Undefined:
                    break;
                case TimerController.TimerState.NotRunning:
                    break;
                case TimerController.TimerState.Expired:
                    // Expiry closes the window with an Undefined referrer, as the close button
                    // does, unless the buy button was pressed since the window was enabled.
                    if (!_purchaseMade)
                    {
                        var eventID = SpecialOfferEventID;
                        var rewardReferer = ScreenUtils.ToStringID(ScreenID.Undefined);
                        PropagateGameEvent(eventID, true, rewardReferer);

                        CloseWindow();
                    }

                    break;
                case TimerController.TimerState.Running:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        private void UpdateTimeCounter(double remainingTime)
        {
            // The helper formats the remaining time passed by the timer signal, and the result
            // replaces the countdown text on each change.
            var timeStringFormat = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeText.text        = timeStringFormat;
        }

        private void OnCloseClick()
        {
            var eventID = SpecialOfferEventID;
            var rewardReferer = ScreenUtils.ToStringID(ScreenID.Undefined);
            PropagateGameEvent(eventID, true, rewardReferer);

            CloseWindow();
        }

        private void OnPurchaseClick()
        {
            _purchaseMade = true;
        }
    }
}
