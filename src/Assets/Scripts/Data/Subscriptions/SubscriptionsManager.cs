using System;
using System.Collections.Generic;
using DorlaVia.Utils;

namespace Assets.Scripts.Data.Subscriptions
{
    /// <summary>
    /// The subscriptions the game offers, and those the player holds as the server last gave them
    /// (PlayfabManager.ParseSubscribedSubscriptions). An A/B test in the server's title data may keep
    /// only the subscriptions of one length on offer.
    /// </summary>
    public class SubscriptionsManager : Singleton<SubscriptionsManager>
    {
        [Serializable]
        public class Subscription
        {
            public string ID;
            public int NumOfDays;
        }

        /// <summary>
        /// The subscriptions on offer.
        /// </summary>
        public List<Subscription> Subscriptions = new List<Subscription>();

        /// <summary>
        /// The length in days of the subscriptions ABTestFilterSubscriptions keeps on offer.
        /// </summary>
        public int ABTestFilterOnlySubsWithNumOfDays;

        /// <summary>
        /// The player's subscriptions by ID with the time (UTC) each ends, and the version of that
        /// data on the server.
        /// </summary>
        public Dictionary<string, DateTime> Subscribed = new Dictionary<string, DateTime>();
        public uint DataVersion;

        public void ABTestFilterSubscriptions()
        {
            Subscriptions.RemoveAll(s => s.NumOfDays != ABTestFilterOnlySubsWithNumOfDays);
        }
    }
}
