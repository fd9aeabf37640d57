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

        public bool IsTimerDefined(string id)
        {
            return GetTimerInfo(id) != null;
        }

        public bool IsTimerRunning(string id)
        {
            var info = GetTimerInfo(id);
            return info != null && info.ExpireTicks > 0 && !info.IsExpired;
        }

        public bool IsTimerExpired(string id)
        {
            var info = GetTimerInfo(id);
            return info != null && info.IsExpired;
        }

        /// <summary>
        /// The time left, as hours:minutes:seconds ("00:00:00" for no timer).
        /// </summary>
        public string GetTimerExpirationDurationFormat(TimerInfo info)
        {
            var left = TimeSpan.FromSeconds(Math.Ceiling(info != null ? info.RemainingSeconds : 0d));
            return string.Format("{0:00}:{1:00}:{2:00}", (int) left.TotalHours, left.Minutes, left.Seconds);
        }

        /// <summary>
        /// Forgets the timer.
        /// </summary>
        public void RemoveTimer(string id)
        {
            if (Timers.RemoveAll(t => t.ID == id) > 0)
            {
                Save();
            }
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
