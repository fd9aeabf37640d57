/*
 * Runs a repeating free-currency offer on one timer, kept under a fixed static ID. On enable it
 * hooks the claim button and the coin-multiplier signal and loads the offer amount. It starts a
 * countdown only if the timer manager has none for that ID. State changes from the base timer
 * switch between the claim button (no countdown running) and the countdown button (running).
 * Clicking claim opens the offer window with the current amount, and the public ResetTimer plays
 * feedback, logs the amount and starts a new countdown.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Analytics;
using DorlaVia.Timer;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    public class FreeOfferTimerController : TimerController
    {
        [Header("Reward Settings")]
        public static string FreeOfferTimerID = "coinsFreeOfferID";
        public CurrencyAmount Reward;
        /// <summary>
        /// Countdown length in hours, converted to seconds at each start; e.g. 4 gives 4 * 3600 =
        /// 14400 seconds.
        /// </summary>
        public int HoursDuration;

        [Header("Public properties")]
        [Space(5)]
        public Button GetRewardButton;
        public Button TimerButton;
        public TextMeshProUGUI RemainingTimeText;
        public CurrencyDisplay CurrencyText;
        public OneShotAnimInstantiator OneShotAnim;

        private static Signal _onFreeOfferObtained;
        /// <summary>
        /// Created on first access, so listeners can subscribe before any controller is enabled;
        /// all instances dispatch the same signal.
        /// </summary>
        public static Signal OnFreeOfferObtained
        {
            get
            {
                if (_onFreeOfferObtained == null)
                    _onFreeOfferObtained = new Signal();
                return _onFreeOfferObtained;
            }
        }
      
        /// <summary>
        /// Amount shown in CurrencyText and passed to the offer window; reloaded on enable and
        /// after every coin-multiplier purchase.
        /// </summary>
        private CurrencyAmount _currencyAmount;

        protected override void OnEnable()
        {
            base.OnEnable();

            RegisterListeners();
            SetCurrencyAmount();
            SetTimerID(FreeOfferTimerID);

            // Starts a countdown only when none is stored, so a countdown already under way keeps
            // its remaining time across disable and enable.
            if (!Singleton<TimerManager>.Instance.tm.IsTimerDefined(FreeOfferTimerID))
            {
                StartTimer(HoursDuration * 3600);
            }            
        }

        protected override void OnDisable()
        {            
            base.OnDisable(); 

            UnregisterListeners();
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                // Every state without a live countdown offers the reward.
                case TimerState.Undefined:
                case TimerState.NotRunning:
                case TimerState.Expired:
                    GetRewardButton.gameObject.SetActive(true);
                    TimerButton.gameObject.SetActive(false);
                    break;
                case TimerState.Running:
                {
                    // Raised each time this handler receives Running, before the buttons are
                    // swapped.
                    OnFreeOfferObtained.Dispatch();
                    GetRewardButton.gameObject.SetActive(false);
                    TimerButton.gameObject.SetActive(true);
                    break;    
                }
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }
        
        private void RegisterListeners()
        {
            if (GetRewardButton != null)
            {
                GetRewardButton.onClick.AddListener(OnGetRewardClicked);
            }
            
            // Reloads the offer amount after a multiplier purchase so the display and the next
            // window use the current value.
            CoinMultiplierPurchaser.CoinMultiplierBought.AddListener(SetCurrencyAmount);
        }

        /// <summary>
        /// Mirrors RegisterListeners so a disabled controller neither handles clicks nor stays
        /// subscribed to the static multiplier signal.
        /// </summary>
        private void UnregisterListeners()
        {
            if (GetRewardButton != null)
            {
                GetRewardButton.onClick.RemoveListener(OnGetRewardClicked);
            }
            
            CoinMultiplierPurchaser.CoinMultiplierBought.RemoveListener(SetCurrencyAmount);
        }
        
        private void OnGetRewardClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Opening the window does not restart the countdown; only ResetTimer does that.
            Singleton<WindowManager>.Instance.OpenWindow(WindowID.FreeOfferWindow, 
                                                         WindowManager.GetParentWindowDetail(gameObject),
                                                         _currencyAmount);
        }

        private void SetCurrencyAmount()
        {
            _currencyAmount = GlobalData.ApplicationDataLoaded.FreeOffer;
            
            CurrencyText.SetCurrency(_currencyAmount);
        }
        
        public override void UpdateTime()
        {
            // Formats the time left on the current timer info through the shared timer manager.
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }

        public void ResetTimer()
        {
            SoundManager.PlaySFX(SoundModel.Instance.Coins);

            if (OneShotAnim != null)
            {
                OneShotAnim.CreateOneShotAnim();
            }

            // The amount is cast to int for logging, so any fraction is dropped.
            Singleton<GAWrapper>.Instance.LogFreeCoins((int) _currencyAmount.Value);

            // Sets the shared ID again so the new countdown is stored under the same key that
            // OnEnable checks.
            SetTimerID(FreeOfferTimerID);
            StartTimer(HoursDuration * 3600);
        }
    }
}
