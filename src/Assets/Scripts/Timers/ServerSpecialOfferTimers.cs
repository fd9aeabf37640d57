/*
 * Runs up to two server-driven offer countdowns on two TimerController slots.
 * StartServerSpecialOfferTimer first looks for a slot that is already running with the same param
 * and attaches to it. Otherwise it takes the first slot whose running flag is clear and restarts
 * that slot for the new offer. When a slot's timer expires, its handler asks
 * ServerSpecialOfferManager to drop the offer and frees the slot. The _starting flag makes the
 * handlers ignore expiry while a start is in progress.
 */
using Assets.Scripts.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class ServerSpecialOfferTimers : MonoBehaviour
    {
        public TimerController Timer1;
        public TimerController Timer2;

        /// <summary>
        /// The two running flags mark slots this component has claimed. They are tracked apart from
        /// each timer's own State.
        /// </summary>
        private bool _starting, _timer1Running, _timer2Running;

        public bool TimerRunning { get { return _timer1Running || _timer2Running; } }

        /// <summary>
        /// Checks Timer1 before Timer2. Returns null unless an assigned slot has this param and is
        /// in the Running state.
        /// </summary>
        public TimerController GetRunningTimerWithID(string id)
        {
            if (Timer1 && Timer1.TimerParam == id && Timer1.State == TimerController.TimerState.Running)
            {
                return Timer1;
            }

            if (Timer2 && Timer2.TimerParam == id && Timer2.State == TimerController.TimerState.Running)
            {
                return Timer2;
            }

            return null;
        }

        public bool StartServerSpecialOfferTimer(string timerParam, int remainingTime)
        {
            TimerController timer = GetRunningTimerWithID(timerParam);
            // The offer is already counting down, so the slot is claimed and re-listened rather
            // than restarted. The method returns false because no new timer was started.
            if (timer != null)
            {
                if (timer == Timer1)
                {
                    _timer1Running = true;
                    Timer1.SignalOnTimerStateChange.AddListener(OnTimer1StateChange);
                }

                if (timer == Timer2)
                {
                    _timer2Running = true;
                    Timer2.SignalOnTimerStateChange.AddListener(OnTimer2StateChange);
                }

                return false;
            }

            // Expiring an old timer below fires its state-change signal. While _starting is true
            // both expiry handlers ignore that signal, so the expiry does not remove an offer from
            // ServerSpecialOfferManager.
            _starting = true;

            if (Timer1 && !_timer1Running)
            {
                // The slot's flag is clear but its timer may still be in the Running state, so
                // that timer is expired before StartTimer reuses the slot.
                if (Timer1.State == TimerController.TimerState.Running)
                {
                    Timer1.ExpireTimer();
                }

                _timer1Running = true;
                Timer1.StartTimer(remainingTime, timerParam);
                Timer1.SignalOnTimerStateChange.AddListener(OnTimer1StateChange);
                _starting = false;
                return true;
            }

            if (Timer2 && !_timer2Running)
            {
                if (Timer2.State == TimerController.TimerState.Running)
                {
                    Timer2.ExpireTimer();
                }

                _timer2Running = true;
                Timer2.StartTimer(remainingTime, timerParam);
                Timer2.SignalOnTimerStateChange.AddListener(OnTimer2StateChange);
                _starting = false;
                return true;
            }
            
            // Reached when both slots are flagged or unassigned, so no timer is started.
            _starting = false;
            Debug.LogError("ServerOfferTimers are all set or not assigned");
            return false;
        }

        void OnTimer1StateChange(TimerController.TimerState newState)
        {
            // Outside a start, expiry removes the offer named by the timer's param, detaches this
            // handler and frees the slot for the next StartServerSpecialOfferTimer call.
            if (newState == TimerController.TimerState.Expired && !_starting)
            {
                Singleton<ServerSpecialOfferManager>.Instance.RemoveSpecialOfferFromList(Timer1.TimerParam);
                Timer1.SignalOnTimerStateChange.RemoveListener(OnTimer1StateChange);
                _timer1Running = false;
            }
        }

        void OnTimer2StateChange(TimerController.TimerState newState)
        {
            // Same steps as slot 1, applied to Timer2.
            if (newState == TimerController.TimerState.Expired && !_starting)
            {
                Singleton<ServerSpecialOfferManager>.Instance.RemoveSpecialOfferFromList(Timer2.TimerParam);
                Timer2.SignalOnTimerStateChange.RemoveListener(OnTimer2StateChange);
                _timer2Running = false;
            }
        }
    }
}
