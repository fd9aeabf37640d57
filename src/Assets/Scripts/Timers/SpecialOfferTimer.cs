/*
 * A TimerController for offers that last a whole number of hours, whose remaining time can be
 * saved and resumed. RunTimer starts a new countdown of HourDuration hours. SaveTimerState stores
 * the remaining seconds, and ResumeTimer restarts from that stored value. On expiry it copies
 * TimerParam into Param and dispatches OnTimerExpiredSignal if that signal has been created.
 */
using System;
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class SpecialOfferTimer : TimerController
    {
        public string Param;
        /// <summary>
        /// Set only by RunTimer.
        /// </summary>
        public int HourDuration { get; private set; }

        private double _remainingSeconds;
        /// <summary>
        /// Created lazily through OnTimerExpiredSignal and null until first read. While it is null,
        /// OnStateChange skips the dispatch.
        /// </summary>
        private Signal _onTimerExpiredSignal;

        public Signal OnTimerExpiredSignal
        {
            get { return _onTimerExpiredSignal ?? (_onTimerExpiredSignal = new Signal()); }
        }

        public void RunTimer(int hours, string param)
        {
            HourDuration = hours;
            Param = param;
            // Seeds the saved time with the full duration, so calling ResumeTimer before any
            // SaveTimerState restarts the whole offer. Example: 2 hours gives 7200.
            _remainingSeconds = GetStartTimeInSeconds();

            StartTimer(GetStartTimeInSeconds(), Param);
            SetTimerID(TimerID);
        }

        public void ResumeTimer()
        {
            StartTimer(_remainingSeconds, Param);
            SetTimerID(TimerID);
        }

        public float GetStartTimeInSeconds()
        {
            // Integer multiplication: 24 hours gives 86400 seconds.
            return HourDuration * 3600;
        }

        public void SaveTimerState()
        {
            // Snapshot that ResumeTimer restarts from.
            _remainingSeconds = GetRemainingTimeInSeconds();
        }

        public float GetTotalTimeInSeconds()
        {
            // Comes from the current timer info, not from HourDuration.
            return CurrentTimerInfo.Duration;
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                case TimerState.Undefined:
                    break;
                case TimerState.NotRunning:
                    break;
                case TimerState.Running:
                    break;
                case TimerState.Expired:
                    Param = TimerParam;
                    if (_onTimerExpiredSignal != null)
                    {
                        _onTimerExpiredSignal.Dispatch();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }
    }
}
