using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Core.Managers
{
    /// <summary>
    /// The daily login rewards: one reward a day, day by day through DailyRewards
    /// (ApplicationData.DailyRewardIndex is the next day's). A claim starts the daily timer, which
    /// runs until the next UTC midnight; while it runs nothing is claimable. The server's daily
    /// state is asked for on the first main screen after the sign-in.
    /// </summary>
    public class DailyRewardsManager : MonoBehaviour
    {
        public CurrencyAmount[] DailyRewards;
        public TimerController DailyTimer;

        private readonly Signal<bool> _onClaimStateChangeSignal = new Signal<bool>();
        private bool _initialized;

        /// <summary>
        /// Dispatched with Claimable when it or the day's data change.
        /// </summary>
        public Signal<bool> OnClaimStateChangeSignal
        {
            get { return _onClaimStateChangeSignal; }
        }

        /// <summary>
        /// Today's reward is a chest (the server's data tells), which the server gives on the claim.
        /// </summary>
        public bool CurrentRewardIsChest { get; set; }

        public bool Claimable
        {
            get { return DailyTimer.State != TimerController.TimerState.Running; }
        }

        private void OnEnable()
        {
            DailyTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
        }

        private void OnDisable()
        {
            DailyTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
        }

        private void Start()
        {
            Game.ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
        }

        private void OnDestroy()
        {
            if (Game.Instance != null)
            {
                Game.ScreenMgr.OnScreenChangedSignal.RemoveListener(OnScreenChanged);
            }
        }

        private void OnTimerStateChange(TimerController.TimerState state)
        {
            _onClaimStateChangeSignal.Dispatch(Claimable);
        }

        /// <summary>
        /// The first main screen after the sign-in asks the server for the daily state.
        /// </summary>
        private void OnScreenChanged(string screenID)
        {
            if (screenID == ScreenIDs.MAIN_SCREEN && !PlayfabManager.Instance.IsLoading && !_initialized)
            {
                _initialized = true;
                PlayfabManager.Instance.InitializeDailyReward();
            }
        }

        /// <summary>
        /// Opens the window once a run, on the main screen, when the server's data has made a
        /// reward claimable.
        /// </summary>
        public void AutoOpenWindow()
        {
            if (!GlobalData.DailyRewardsAutoOpened && Claimable && Game.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN)
            {
                GlobalData.DailyRewardsAutoOpened = true;
                Game.WindowMgr.OpenWindow(WindowID.DailyRewardWindow);
            }
        }

        /// <summary>
        /// Gives today's reward (twice its value when doubled) unless it was already claimed today,
        /// moves on to the next day and starts the daily timer.
        /// </summary>
        public void ClaimReward(bool doubled)
        {
            if (!Claimable)
            {
                return;
            }

            int day = GlobalData.ApplicationData.DailyRewardIndex;
            CurrencyAmount reward = DailyRewards[day];
            if (!CurrentRewardIsChest)
            {
                Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(reward.ID, doubled ? 2 * reward.Value : reward.Value) });
            }

            GlobalData.ApplicationData.DailyRewardIndex = (day + 1) % DailyRewards.Length;
            GlobalData.ApplicationDS.Save();

            double toMidnight = (TimeSpan.FromHours(24) - DateTime.UtcNow.TimeOfDay).TotalSeconds;
            DailyTimer.StartTimer(toMidnight);
            PlayfabManager.Instance.ClaimDailyReward(day, doubled, toMidnight);
        }
    }
}
