/*
 * Shows the countdown for the timer whose ID is ChestManager.InstantChestsTimerID, binding to that
 * ID each time the component is enabled. State changes swap a countdown display with an optional
 * placeholder. While the timer runs, UpdateTime writes the remaining time, formatted by the shared
 * TimerManager instance, into the text field.
 */
using System;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class InstantChestsTimer : TimerController
    {
        public GameObject TimerDisplay;
        public GameObject Placeholder;

        public TextMeshProUGUI RemainingTimeText;

        protected override void OnEnable()
        {
            base.OnEnable();

            SetTimerID(ChestManager.InstantChestsTimerID);
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                case TimerState.Undefined:
                case TimerState.NotRunning:
                case TimerState.Expired:
                    TimerDisplay.SetActive(false);
                    // Placeholder may be left unassigned, but TimerDisplay must always be set.
                    if (Placeholder != null)
                        Placeholder.SetActive(true);
                    break;
                case TimerState.Running:
                    TimerDisplay.SetActive(true);
                    if (Placeholder != null)
                        Placeholder.SetActive(false);
                    break;
                default:
                    // Any TimerState value not listed above throws, so a new state needs its own
                    // case here.
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        public override void UpdateTime()
        {
            RemainingTimeText.text = TimerManager.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }
    }
}
