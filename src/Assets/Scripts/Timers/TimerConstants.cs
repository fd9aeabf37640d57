/*
 * Pricing tables for timer skips: the diamonds needed to skip a remaining time, and how much time
 * one video skip removes.
 */
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class TimerConstants
    {
        /// <summary>
        /// Rounds up to whole minutes, charges 10 per full hour, then adds 1 to 8 for the leftover
        /// minutes. Example: 3700 s is 62 minutes, which costs 10 for the hour plus 1 for the 2
        /// leftover minutes, 11 in total. A leftover of 0 minutes, and a time of 0, still adds 1.
        /// </summary>
        public static int DiamondPriceForTimeSkip(int timeInSeconds)
        {
            int cost = 0;
            var minutes = Mathf.CeilToInt(timeInSeconds / 60f);
            if (minutes >= 60)
            {
                int hours = minutes / 60;
                minutes -= hours * 60;
                cost += hours * 10;
            }
            if (minutes >= 50)
            {
                cost += 8;
            }
            else if (minutes >= 40)
            {
                cost += 6;
            }
            else if (minutes >= 30)
            {
                cost += 5;
            }
            else if (minutes >= 20)
            {
                cost += 4;
            }
            else if (minutes >= 10)
            {
                cost += 3;
            }
            else if (minutes >= 5)
            {
                cost += 2;
            }
            else
            {
                cost++;
            }
            return cost;
        }

        public static int DiamondPriceForTimeSkip(double timeInSeconds)
        {
            // The cast drops fractional seconds before the round-up to minutes, so 59.9 becomes
            // 59, which rounds up to 1 minute.
            return DiamondPriceForTimeSkip((int)timeInSeconds);
        }

        /// <summary>
        /// Up to 60 whole minutes the skip covers all remaining time. Beyond that it gives a fixed
        /// amount by whole hours, with strict thresholds. Example: 27000 s is 450 minutes and 7
        /// hours, which gives 45 minutes (2700 s). Exactly 18 hours falls in the 1.5-hour tier.
        /// </summary>
        public static double TimeValueForVideoSkip(double timeInSeconds)
        {
            int minutes = (int)(timeInSeconds / 60d);
            if (minutes <= 60)
            {
                return timeInSeconds;
            }
            
            var hours = minutes / 60;
            if (hours > 18)
            {
                // 18+ hrs   2 Hour+
                return 2 * 60 * 60d;
            }
            if (hours > 13)
            {
                // 13 - 18 hrs  1.5 Hour+
                return 1.5 * 60 * 60d;
            }
            if (hours > 10)
            {
                // 10 - 13 hrs  1 Hour+
                return 1 * 60 * 60d;
            }
            if (hours > 5)
            {
                // 5 - 10 hrs   45 mins
                return 45 * 60d;
            }
            // 1 - 5 hrs    30 mins
            return 30 * 60d;
        }
    }
}
