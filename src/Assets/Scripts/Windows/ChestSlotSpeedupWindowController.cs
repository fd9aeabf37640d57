/*
 * Drives a chest-slot window from per-frame reads of the shared timer model rather than from
 * stored state. PrepareToOpenWindow takes the ChestSlotSpeedupSetup and draws the chest. From then
 * on Update calls Refresh every frame, recomputing the time left and the skip price. Unlocking
 * ties the shared TimerID to this slot through the timer's Param, so a timer running for another
 * slot counts as not unlocking here. Each button path changes the timer or currency first, then
 * closes with the slot index.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The chest of a slot (WindowID.BriefcaseSpeedup, context ChestSlotSpeedupSetup): what it may
    /// hold and its unlock time. Unlock starts the slots' shared timer for this slot when it is
    /// free; Skip opens the chest now for diamonds (TimerConstants' price of the time left), or
    /// opens the diamonds shop when they are short; a video takes time off a running unlock. Each
    /// closes with a ChestSlotSpeedupResult.
    /// </summary>
    public class ChestSlotSpeedupWindowController : PuppetBaseWindowController
    {
        public Image ChestImage;
        public BriefcaseContentsDisplay Contents;
        public TextMeshProUGUI TimerText;
        public Button UnlockButton;
        public Button SkipButton;
        public CurrencyDisplay SkipPrice;
        public Button VideoButton;
        public Button CloseButton;

        private const string SpeedupVideoID = "ChestSpeedup";
        private ChestSlotSpeedupSetup _setup;

        private TimerModel Timers
        {
            get { return Singleton<TimerManager>.Instance.tm; }
        }

        private ChestSlotID SlotID
        {
            // The index is appended to the text "Slot" before the lookup, so slot index 2 becomes
            // Slot2 for ChestSlotStringToID.
            get { return ChestIDUtils.ChestSlotStringToID("Slot" + _setup.SlotIndex); }
        }

        /// <summary>
        /// The shared timer runs for this slot.
        /// </summary>
        private bool Unlocking
        {
            // One timer ID is shared, so a running timer counts only when its Param equals this
            // slot's SlotUniqueID.
            get { return Timers.IsTimerRunning(_setup.TimerID) && Timers.GetTimerInfo(_setup.TimerID).Param == _setup.SlotUniqueID; }
        }

        /// <summary>
        /// The slot's unlock time from the server, else the chest's own.
        /// </summary>
        private int UnlockSeconds
        {
            get
            {
                ChestSlotReward reward = ChestManager.Instance.GetSlotReward(SlotID);
                // The server reward's UT is used when GetSlotReward finds one; otherwise the chest
                // asset's UnlockSeconds is used.
                return reward != null ? reward.UT : _setup.Chest.UnlockSeconds;
            }
        }

        private double SecondsLeft
        {
            // When this slot isn't unlocking, the full unlock time is shown and priced, so
            // skipping a chest that hasn't started costs the price of its whole unlock time.
            get { return Unlocking ? Timers.GetTimerInfo(_setup.TimerID).RemainingSeconds : UnlockSeconds; }
        }

        protected internal override void InitializeWindow()
        {
            UnlockButton.onClick.AddListener(OnUnlockClicked);
            SkipButton.onClick.AddListener(OnSkipClicked);
            VideoButton.onClick.AddListener(OnVideoClicked);
            CloseButton.onClick.AddListener(CloseWindow);
        }

        private void OnEnable()
        {
            // The video listener is attached only while the window object is enabled, matching its
            // removal in OnDisable.
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            _setup = (ChestSlotSpeedupSetup) context;
            ChestImage.sprite = _setup.Chest.ChestClosedIcon;
            Contents.InitializeFromConditionalReward(_setup.Chest.ConditionalReward);
            Refresh();
        }

        private void Update()
        {
            if (_setup != null)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            TimerText.text = DateTimeHelper.TimeToStringHighest2(SecondsLeft);
            SkipPrice.SetCurrency(CurrencyID.Diamonds, TimerConstants.DiamondPriceForTimeSkip(SecondsLeft));
            // Unlock is hidden while the shared timer runs for any slot, so only one chest unlocks
            // at a time. The video button needs both the setup's VideoEnabled flag and a running
            // unlock of this slot.
            UnlockButton.gameObject.SetActive(!Timers.IsTimerRunning(_setup.TimerID));
            VideoButton.gameObject.SetActive(_setup.VideoEnabled && Unlocking);
        }

        private void OnUnlockClicked()
        {
            // The timer's Param records SlotUniqueID, which is what Unlocking checks later.
            Timers.StartTimer(_setup.TimerID, UnlockSeconds, _setup.SlotUniqueID);
            CloseWindow(new ChestSlotSpeedupResult(_setup.SlotIndex));
        }

        private void OnSkipClicked()
        {
            // The price comes from SecondsLeft at the moment of the click. When diamonds fall
            // short, the shop opens on its Diamonds tab and this window stays open with nothing
            // spent.
            int price = TimerConstants.DiamondPriceForTimeSkip(SecondsLeft);
            if (Currency.Instance.GetCurrency(CurrencyID.Diamonds) < price)
            {
                Game.WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
                return;
            }

            // Diamonds are spent locally first. The timer is expired only if it runs for this
            // slot. The server is then told of the skip with the same price, and the window closes
            // with true as the result's second argument.
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, price);
            if (Unlocking)
            {
                Timers.ExpireTimer(_setup.TimerID);
            }

            PlayfabManager.Instance.SkipSlotChest(SlotID, price);
            CloseWindow(new ChestSlotSpeedupResult(_setup.SlotIndex, true));
        }

        private void OnVideoClicked()
        {
            PlayfabManager.Instance.PreventNextResyncOnUnpause();
            Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(SpeedupVideoID);
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Ignores videos for other locations, unfinished videos, and a video that ends after
            // this slot has stopped unlocking.
            if (locationID != SpeedupVideoID || !completed || !Unlocking)
            {
                return;
            }

            double left = SecondsLeft;
            // Restarts the same timer with the reduced time and the same slot Param, never below
            // zero. Example: with 3600 seconds left and TimeValueForVideoSkip returning 1800, the
            // timer restarts at 1800; a return above 3600 restarts it at 0.
            Timers.StartTimer(_setup.TimerID, Math.Max(0d, left - TimerConstants.TimeValueForVideoSkip(left)), _setup.SlotUniqueID);
            PlayfabManager.Instance.LogUseVideoReward();
            CloseWindow(new ChestSlotSpeedupResult(_setup.SlotIndex));
        }
    }
}
