/*
 * Counts down to the next UTC midnight by expiring any earlier run under the fixed ID and starting
 * again on every enable.
 */
using System;
using DorlaVia.Timer;
using TMPro;

namespace Assets.Scripts.Timers
{
    public class MidnightTimer : TimerController
    {
        public static readonly string MidnightTimerID = "MidnightTimer";
        public TextMeshProUGUI RemainingTimeText;

        protected override void OnEnable()
        {
            base.OnEnable();

            SetTimerID(MidnightTimerID);
            ExpireTimer();

            // At 18:00 UTC this is 24h − 18h = 6h, so StartTimer receives 21600 seconds.
            var remainingTime = TimeSpan.FromHours(24) - DateTime.UtcNow.TimeOfDay;
            StartTimer(remainingTime.TotalSeconds);
        }

        public override void UpdateTime()
        {
            RemainingTimeText.text = TimerManager.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }
    }
}
