using DorlaVia.Utils;
using UnityEngine;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Watches its timers and consumes each one that has expired: the timer is reset (no longer
    /// running) and OnConsume runs once for it.
    /// </summary>
    public abstract class AConsumeTimersListener : MonoBehaviour
    {
        public TimerInfoSO[] Timers = new TimerInfoSO[0];

        private void Update()
        {
            var model = Singleton<TimerManager>.Instance.tm;
            foreach (var timer in Timers)
            {
                var info = model.GetTimerInfo(timer.TimerID);
                if (info != null && info.IsExpired)
                {
                    info.ExpireTicks = 0;
                    model.Save();
                    OnConsume(timer);
                }
            }
        }

        protected abstract void OnConsume(TimerInfoSO timer);
    }
}
