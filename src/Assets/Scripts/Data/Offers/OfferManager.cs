/*
 * Chooses which special offer (RewardPack) to show and keeps ActiveOfferIndex in step with two
 * timers. GetNewActualOffer walks SpecialOffers in list order, skips bought packs and packs whose
 * match threshold or conditions fail, and records the first pack that passes. The special offer
 * timer drives the index: Running resolves it by matching the timer's param to a pack ID, and
 * Expired clears it to -1. Once SetPeriodTimer has started the period timer, its expiry resets
 * period data through PlayfabManager and empties the card offers before asking the shop to
 * refresh. Bought offer IDs expire one at a time, each HoursToRefreshOffer hours after the stored
 * purchase timestamp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
namespace Assets.Scripts.Data.Offers
{
    public class OfferManager : Singleton<OfferManager>
    {
        #region Unity methods
        private readonly Signal _signalOnUpdateOffers = new Signal();

        public Signal SignalOnUpdateOffers => _signalOnUpdateOffers;

        /// <summary>
        /// Returns null when no instance exists, so callers can test the timer without touching
        /// Instance members.
        /// </summary>
        public static SpecialOfferTimer SpecialOfferTimerRef =>Instance != null ? Instance.SpecialOfferTimer : null;
        public List<string> BoughtOffersList;
        public List<int> BuyCardLimitsByRarity = new List<int> { 100, 50, 10, 3 };
        public List<CardOffer> cardOffers;
        public NewShopWindowController Shop;

        public SpecialOfferTimer SpecialOfferTimer;
        public bool RewardActive;
        /// <summary>
        /// -1 means there is no active offer. The index starts at 0, so GetActualOffer returns the
        /// first pack until a timer event or GetNewActualOffer sets it.
        /// </summary>
        public int ActiveOfferIndex { get; private set; }

        /// <summary>
        /// Set only by SetPeriodTimer, so an Expired event from a period timer this class never
        /// started does not reset period data.
        /// </summary>
        private bool _isPeriodSet =false;
        public TimerController PeriodTimer;
        public bool RewardTimerRunning => SpecialOfferTimerRef.State == TimerController.TimerState.Running;
        public List<RewardPack> SpecialOffers;
        public static TimerController PeriodTimerRef => Instance != null ? Instance.PeriodTimer : null;
        public int HoursToRefreshOffer = 36;
        /// <summary>
        /// Does nothing when no period timer is assigned, which leaves _isPeriodSet false.
        /// </summary>
        public void SetPeriodTimer(double seconds)
        {
            if (PeriodTimerRef != null)
            {
                _isPeriodSet = true;
                PeriodTimerRef.StartTimer(seconds);
            }
        }

        private void OnPeriodStateChange(TimerController.TimerState state) {
            // Both checks are independent, so a Running event also re-resolves the active offer
            // from the special offer timer's param.
            if (state == TimerController.TimerState.Expired && _isPeriodSet)
            {
                PlayfabManager.Instance.ResetPlayerPeriodData();
                OfferRefresh();
            }
            if (state == TimerController.TimerState.Running)
                SetActualOfferID();
        }
        private void OnEnable()
        {
            SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            if (PeriodTimerRef)
            {
                PeriodTimerRef.SignalOnTimerStateChange.AddListener(OnPeriodStateChange);
            }
        }
        private void OnDisable()
        {
            if (SpecialOfferTimerRef != null)
                SpecialOfferTimerRef.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            if (PeriodTimerRef)
            {
                PeriodTimer.SignalOnTimerStateChange.RemoveListener(OnPeriodStateChange);
            }
        }

        /// <summary>
        /// Empties the card offer list, creating it if it is null, then lets the shop rebuild its
        /// view from the empty list.
        /// </summary>
        void OfferRefresh() {
            if (cardOffers != null)
            {
                cardOffers.Clear();
            }
            else
            {
                cardOffers = new List<CardOffer>();
            }

            if (Shop)
            {
                Shop.UpdateOffer();
            }
        }

        private void OnCardTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.Undefined:
                    break;
                case TimerController.TimerState.NotRunning:
                    break;
                case TimerController.TimerState.Expired:
                    break;
                case TimerController.TimerState.Running:
                    break;
                default:
                    // Only values outside the enum reach here; every known state is accepted with
                    // no action.
                    throw new ArgumentOutOfRangeException("newState");
            }
        }
        private void Start() {
        }
        #endregion

        #region Offer methods
        
        public RewardPack GetActualOffer()
        {
            // The -1 check keeps the list from being indexed with a negative value.
            return ActiveOfferIndex != -1 ? SpecialOffers[ActiveOfferIndex] : null;
        }

        public RewardPack GetNewActualOffer()
        {
            // Runs first so that a purchase older than the refresh window no longer hides its
            // pack.
            CheckLastBuyTimestamp();

            for (int i = 0; i < SpecialOffers.Count; i++)
            {
                RewardPack rewardPack = SpecialOffers[i];

                if (rewardPack == null)
                    continue;

                bool isConditionOK = false;
                bool isExtraConditionOK = false;   
                //Skip if item already bought
                if (GlobalData.ApplicationData.BoughtOffersList.Contains(rewardPack.ID))
                    continue;
                
                // A pack is eligible only once the match count reaches its threshold. At exactly
                // the threshold it passes at once; above it, it passes only if it has
                // LevelConditions and all of them pass. For example, with a threshold of 5, a pack
                // shows at 5 matches, but at 7 matches a pack with no LevelConditions is skipped.
                if (GlobalData.StatsData.MatchesPlayedMultiplayer < rewardPack.ShowAfterMatchesPlayed)
                    continue;

                if (GlobalData.StatsData.MatchesPlayedMultiplayer == rewardPack.ShowAfterMatchesPlayed){
                    isConditionOK = true;
                }

                if (rewardPack.LevelConditions.Length > 0 && !isConditionOK)
                {
                    isConditionOK = ConditionsOK(rewardPack.LevelConditions);
                }

                if (!isConditionOK)
                    continue;

                
                // Extra conditions are a further gate on top of the level check; an empty array
                // adds no gate.
                if (rewardPack.OtherConditions.Length > 0)
                {
                    isExtraConditionOK = ConditionsOK(rewardPack.OtherConditions);
                    if (!isExtraConditionOK)
                        continue;
                }
                
                ActiveOfferIndex = i;
                
                return rewardPack;
            }

            // No pack qualified. ActiveOfferIndex keeps its previous value in this case.
            return null;
        }

        public void AddLastBoughtTimestamp(bool save)
        {
            // The time is stored in UTC in a fixed invariant format so that CheckLastBuyTimestamp
            // can parse it back regardless of the device culture; passing false lets a caller
            // defer the save.
            var dt = DateTime.Now.ToUniversalTime();
            GlobalData.ApplicationData.LastOfferBoughtDT = dt.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            
            if(save)
                GlobalData.ApplicationDS.Save();
        }

        /// <summary>
        /// Requires every condition to pass and stops at the first one that fails; an empty array
        /// counts as passing.
        /// </summary>
        private bool ConditionsOK(OfferCondition[] conditionArray)
        {
            for (int i = 0; i < conditionArray.Length; i++)
            {
                if (!conditionArray[i].CheckCondition())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the first pack whose ID equals the timer's param. Null entries are skipped so that
        /// they can never match.
        /// </summary>
        private void SetActualOfferID()
        {
            string timerParam = SpecialOfferTimerRef.TimerParam;

            for (int i = 0; i < SpecialOffers.Count; i++)
            {
                RewardPack rewardPack = SpecialOffers[i];

                if (rewardPack == null)
                    continue;

                if (rewardPack.ID == timerParam)
                {
                    ActiveOfferIndex = i;
                    return;
                }
            }

            //Desired reward pack was not found
            ActiveOfferIndex = -1;
        }

        /// <summary>
        /// Each call removes at most the most recently added bought ID. If other IDs remain, the
        /// timestamp is reset to now, so the next removal waits another full window. For example,
        /// after buying A and then B, B is removed 36 hours after the stored time, and A is removed
        /// 36 hours after that.
        /// </summary>
        private void CheckLastBuyTimestamp()
        {
            //Check only after an offer was bought
            if (GlobalData.ApplicationData.BoughtOffersList.Count < 1)
                return;
            
            if (!string.IsNullOrEmpty(GlobalData.ApplicationData.LastOfferBoughtDT))
            {
                // The parse uses the same invariant culture as AddLastBoughtTimestamp, and both
                // sides of the comparison below are UTC values.
                DateTime lastBuyTime = DateTime.Parse(GlobalData.ApplicationData.LastOfferBoughtDT, CultureInfo.InvariantCulture);
                if (lastBuyTime.AddHours(HoursToRefreshOffer) < DateTime.Now.ToUniversalTime())
                {
                    GlobalData.ApplicationData.BoughtOffersList.RemoveAt(GlobalData.ApplicationData.BoughtOffersList.Count - 1);

                    if (GlobalData.ApplicationData.BoughtOffersList.Count > 0)
                    {
                        AddLastBoughtTimestamp(false);
                    }
                    else
                    {
                        // Clearing the timestamp makes the IsNullOrEmpty guard skip the expiry
                        // check until the next purchase.
                        GlobalData.ApplicationData.LastOfferBoughtDT = string.Empty;
                    }
                    
                    GlobalData.ApplicationDS.Save();
                }
            }
        }

        #endregion

        #region Private methods

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.Undefined:
                    break;
                case TimerController.TimerState.NotRunning:
                    break;
                case TimerController.TimerState.Expired:
                    ActiveOfferIndex = -1;
                    break;
                case TimerController.TimerState.Running:
                    SetActualOfferID();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(newState));
            }
        }
        #endregion

        /// <summary>
        /// Stores the list as given. The shop is refreshed only for a non-empty list, so a null or
        /// empty list leaves the current shop view unchanged.
        /// </summary>
        internal void SetCardOffer(List<CardOffer> offers)
        {
            cardOffers = offers;

            //update shop view
            if (cardOffers != null && Shop && cardOffers.Count > 0)
            {
                Shop.UpdateOffer();
            }
        }
    }
}
