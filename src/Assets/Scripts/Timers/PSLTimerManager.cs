/*
 * Adds a ServerSpecialOfferTimers reference to TimerManager. The static accessor reads it from the
 * singleton Instance and returns null when there is none.
 */
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class PSLTimerManager : TimerManager
    {
        public static ServerSpecialOfferTimers ServerSpecialOfferTimersRef => Instance != null ? ((PSLTimerManager) Instance).ServerSpecialOfferTimers : null;

        public ServerSpecialOfferTimers ServerSpecialOfferTimers;
    }
}
