using System;

namespace DorlaVia.Utils
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The two highest units of a duration, for example "1d 5h", "2h 3m", "4m 10s" or "9s".
        /// </summary>
        public static string TimeToStringHighest2(this double seconds)
        {
            var time = TimeSpan.FromSeconds(Math.Max(0d, seconds));
            if (time.Days > 0)
                return string.Format("{0}d {1}h", time.Days, time.Hours);
            if (time.Hours > 0)
                return string.Format("{0}h {1}m", time.Hours, time.Minutes);
            if (time.Minutes > 0)
                return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
            return string.Format("{0}s", time.Seconds);
        }
    }
}
