using System;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Offers;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// A pack sold as a timed offer (a special offer or a starter pack): the store product ID, the
    /// rewards it holds and when it may be shown.
    /// </summary>
    public class RewardPack : ScriptableObject
    {
        public enum RewardPackType
        {
            SpecialOffer,
            StarterPack
        }

        [Serializable]
        public class Reward
        {
            public CurrencyAmount CurrencyAmount;
        }

        /// <summary>
        /// The store product ID.
        /// </summary>
        public string ID;
        public RewardPackType Type;
        public Reward[] Rewards = new Reward[0];
        /// <summary>
        /// How long the offer lasts once shown.
        /// </summary>
        public int HourDuration = 24;
        public int PercentDiscount;
        /// <summary>
        /// The screen to go to after the pack is bought; Undefined stays where the player is.
        /// </summary>
        public ScreenID AfterPurchaseReturn;
        public int ShowAfterMatchesPlayed;
        public OfferCondition[] LevelConditions = new OfferCondition[0];
        public OfferCondition[] OtherConditions = new OfferCondition[0];
    }
}
