/*
 * Holds one lazily created static signal for offer expiry, shared by all instances. Consuming a
 * timer does nothing here.
 */
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class SpecialOfferTimers : AConsumeTimersListener
    {
        private static Signal _offerExpiredSignal;

        public static Signal OnOfferExpiredSignal
        {
            get { return _offerExpiredSignal ?? (_offerExpiredSignal = new Signal()); }
        }

        protected override void OnConsume(TimerInfoSO timer)
        {
        }
    }
}
