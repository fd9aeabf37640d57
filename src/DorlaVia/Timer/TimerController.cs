using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Shows one timer of the TimerManager, named by TimerID: each frame it sends the remaining
    /// seconds while the timer runs, and it signals each change of the timer's state.
    /// </summary>
    public class TimerController : MonoBehaviour
    {
        public enum TimerState
        {
            Undefined,
            NotRunning,
            Expired,
            Running
        }

        public string TimerID;

        private readonly Signal<double> _signalOnTimeChange = new Signal<double>();
        private readonly Signal<TimerState> _signalOnTimerStateChange = new Signal<TimerState>();

        private TimerState _state;

        /// <summary>
        /// The timer's state now, read from the TimerManager (a timer started, expired or removed
        /// elsewhere under the same ID is seen at once).
        /// </summary>
        public TimerState State
        {
            get
            {
                RefreshState();
                return _state;
            }
        }

        public Signal<double> SignalOnTimeChange
        {
            get { return _signalOnTimeChange; }
        }

        public Signal<TimerState> SignalOnTimerStateChange
        {
            get { return _signalOnTimerStateChange; }
        }

        public TimerInfo CurrentTimerInfo
        {
            get { return string.IsNullOrEmpty(TimerID) ? null : Singleton<TimerManager>.Instance.tm.GetTimerInfo(TimerID); }
        }

        public string TimerParam
        {
            get { return CurrentTimerInfo != null ? CurrentTimerInfo.Param : null; }
        }

        protected virtual void OnEnable()
        {
            RefreshState();
        }

        protected virtual void OnDisable()
        {
        }

        private void Update()
        {
            if (State == TimerState.Running)
            {
                _signalOnTimeChange.Dispatch(GetRemainingTimeInSeconds());
                UpdateTime();
            }
        }

        public void SetTimerID(string timerID)
        {
            TimerID = timerID;
            RefreshState();
        }

        public void StartTimer(double seconds, string param = null)
        {
            Singleton<TimerManager>.Instance.tm.StartTimer(TimerID, seconds, param);
            RefreshState();
        }

        public void ExpireTimer()
        {
            Singleton<TimerManager>.Instance.tm.ExpireTimer(TimerID);
            RefreshState();
        }

        /// <summary>
        /// Forgets the timer when it has expired, so it is no longer running nor expired.
        /// </summary>
        public void RemoveExpiredTimer()
        {
            if (State == TimerState.Expired)
            {
                Singleton<TimerManager>.Instance.tm.RemoveTimer(TimerID);
                RefreshState();
            }
        }

        public float GetRemainingTimeInSeconds()
        {
            return CurrentTimerInfo != null ? (float) CurrentTimerInfo.RemainingSeconds : 0f;
        }

        /// <summary>
        /// Called each frame while the timer runs, after SignalOnTimeChange.
        /// </summary>
        public virtual void UpdateTime()
        {
        }

        protected virtual void OnStateChange(TimerState newState)
        {
        }

        private void RefreshState()
        {
            var info = CurrentTimerInfo;
            TimerState newState;
            if (string.IsNullOrEmpty(TimerID))
                newState = TimerState.Undefined;
            else if (info == null || info.ExpireTicks <= 0)
                newState = TimerState.NotRunning;
            else if (info.IsExpired)
                newState = TimerState.Expired;
            else
                newState = TimerState.Running;

            if (newState != _state)
            {
                _state = newState;
                OnStateChange(newState);
                _signalOnTimerStateChange.Dispatch(newState);
            }
        }
    }
}
