using System;

namespace DorlaVia.Timer
{
    /// <summary>
    /// One named countdown: when it expires (UTC ticks, 0 when it never ran), how long it was set
    /// for and the parameter given when it started.
    /// </summary>
    public class TimerInfo
    {
        public string ID;
        public long ExpireTicks;
        public float Duration;
        public string Param;

        public bool IsExpired
        {
            get { return ExpireTicks > 0 && DateTime.UtcNow.Ticks >= ExpireTicks; }
        }

        public double RemainingSeconds
        {
            get { return ExpireTicks > 0 ? Math.Max(0d, TimeSpan.FromTicks(ExpireTicks - DateTime.UtcNow.Ticks).TotalSeconds) : 0d; }
        }
    }
}
