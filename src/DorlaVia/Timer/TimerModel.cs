using System;
using System.Collections.Generic;
using DorlaVia.Saving;

namespace DorlaVia.Timer
{
    /// <summary>
    /// The saved timers by ID. Each change is saved, so the countdowns go on while the game is
    /// closed.
    /// </summary>
    public class TimerModel : ASaveObject
    {
        public List<TimerInfo> Timers = new List<TimerInfo>();

        public override void WriteDefaults()
        {
        }

        /// <summary>
        /// The timer's info, or null when no timer of that ID was ever started.
        /// </summary>
        public TimerInfo GetTimerInfo(string id)
        {
            return Timers.Find(t => t.ID == id);
        }

        public void StartTimer(string id, double seconds, string param)
        {
            var info = GetTimerInfo(id);
            if (info == null)
            {
                info = new TimerInfo { ID = id };
                Timers.Add(info);
            }
            info.ExpireTicks = DateTime.UtcNow.Ticks + TimeSpan.FromSeconds(Math.Max(0d, seconds)).Ticks;
            info.Duration = (float) seconds;
            info.Param = param;
            Save();
        }

        /// <summary>
        /// Ends a running timer now; its parameter stays.
        /// </summary>
        public void ExpireTimer(string id)
        {
            var info = GetTimerInfo(id);
            if (info != null && info.ExpireTicks > 0 && !info.IsExpired)
            {
                info.ExpireTicks = DateTime.UtcNow.Ticks;
                Save();
            }
        }
    }
}
