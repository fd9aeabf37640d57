using System;
using System.Collections.Generic;
using Assets.Scripts.Timers;
using DorlaVia.Utils;
using PlayFab.Json;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// The timed special offers the server makes (at most two at a time): each runs on a timer of
    /// the PSLTimerManager's ServerSpecialOfferTimers and leaves the list when its timer expires.
    /// </summary>
    public class ServerSpecialOfferManager : Singleton<ServerSpecialOfferManager>
    {
        /// <summary>
        /// A price before and after the discount.
        /// </summary>
        public class OfferPrice
        {
            public long From;
            public long To;
        }

        public class ServerSpecialOffer
        {
            public string ID;
            public string Type;
            public object Content;
            public int TimeRemaining;
            public OfferPrice Price;
            /// <summary>
            /// Hours the offer's effect (a coin multiplier, say) lasts.
            /// </summary>
            public int EffectDuration;
            public int CoinMultiplier;
            public int Discount;

            /// <summary>
            /// The price comes as the server sends it: {"From": full price, "To": price to pay}.
            /// </summary>
            public ServerSpecialOffer(string id, string type, object content, int timeRemaining, object price, int effectDuration, int multiplier, int discount)
            {
                ID = id;
                Type = type;
                Content = content;
                TimeRemaining = timeRemaining;
                var priceJson = (JsonObject) price;
                Price = new OfferPrice { From = Convert.ToInt64(priceJson["From"]), To = Convert.ToInt64(priceJson["To"]) };
                EffectDuration = effectDuration;
                CoinMultiplier = multiplier;
                Discount = discount;
            }
        }

        public List<ServerSpecialOffer> AvailableOffers = new List<ServerSpecialOffer>();

        /// <summary>
        /// Runs each available offer's timer for its remaining seconds.
        /// </summary>
        public void StartSpecialOfferTimers()
        {
            foreach (var offer in AvailableOffers)
            {
                PSLTimerManager.ServerSpecialOfferTimersRef.StartServerSpecialOfferTimer(offer.ID, offer.TimeRemaining);
            }
        }

        public void RemoveSpecialOfferFromList(string id)
        {
            AvailableOffers.RemoveAll(offer => offer.ID == id);
        }
    }
}
