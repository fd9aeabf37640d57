/*
 * Shows the coin multiplier countdown by tying the base timer controller to that timer's ID when
 * enabled. It swaps the countdown display with an optional placeholder according to the timer
 * state, and writes the remaining time as text through the timer manager.
 */
using Assets.Scripts.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class CoinMultiplierTimer : TimerController
    {
        public GameObject TimerDisplay;
        public GameObject Placeholder;
        public TextMeshProUGUI RemainingTimeText;

        protected override void OnEnable()
        {
            base.OnEnable();
            // The timer is bound to the coin multiplier ID on every enable.
            SetTimerID(SoccerCurrency.CoinMultiplierTimerID);
        }

        protected override void OnStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                // Every state other than Running shows the placeholder, when one is set, instead
                // of the countdown.
                case TimerState.Undefined:
                case TimerState.NotRunning:
                case TimerState.Expired:
                    TimerDisplay.SetActive(false);
                    //Check that Placeholder is not null for backwards compatibility
                    if (Placeholder != null)
                    {
                        Placeholder.SetActive(true);
                    }
                    break;

                case TimerState.Running:
                    TimerDisplay.SetActive(true);
                    //Check that Placeholder is not null for backwards compatibility
                    if (Placeholder != null)
                    {
                        Placeholder.SetActive(false);
                    }
                    break;

                default:
                    // Any state added to TimerState later without a case here throws.
                    throw new System.ArgumentOutOfRangeException("newState");
            }
        }

        public override void UpdateTime()
        {
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }
    }
}
