/*
 * Serializable reward rule that picks a card and an amount. The card is either the fixed CardID or
 * a random card of the given rarity from CardUtils, and the amount is either fixed or drawn
 * between MinAmount and MaxAmount. Each call picks again, so repeated calls on one instance can
 * return different cards and amounts.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Reward
{
    [System.Serializable]
    public class RandomCardAmount
    {
        public enum RewardType
        {
            Specific,
            Random
        }
        public RewardType Type;
        
        public PlayerRarityTag Rarity;
        public CardID CardID;
        
        /// <summary>
        /// IsRandom, not Type, decides whether the amount is random; Type only decides how the card
        /// is chosen.
        /// </summary>
        public bool IsRandom = false;
        public bool UseModulo;
        public int MinAmount = 0;
        public int MaxAmount = 1;
        public int Modulo = 10;
        public int Amount = 1;
        public bool IncludeLockedCards;

        /// <summary>
        /// Modulo rounding here applies only to random amounts, and Modulo must be non-zero when
        /// UseModulo is set. Example: a roll of 37 with Modulo 10 becomes 30.
        /// </summary>
        public CardAmount GenerateCardAmount()
        {
            CardID card = Type == RewardType.Specific ? CardID : GetCardWithRarity(Rarity, IncludeLockedCards);
            if (IsRandom)
            {
                int amount = MathHelper.RandomRange(MinAmount, MaxAmount);

                if (UseModulo)
                {
                    amount -= amount % Modulo;
                }
                return new CardAmount(card, amount);
            }
            return new CardAmount(card, Amount);
        }

        /// <summary>
        /// Passes a newly generated entry to CardAmount.AddCardAmount to merge into the list.
        /// </summary>
        public void GenerateCardAmount(ref List<CardAmount> cardAmounts)
        {
            CardAmount.AddCardAmount(ref cardAmounts, GenerateCardAmount());
        }

        /// <summary>
        /// Unlike the CardAmount overload, rounding here also applies to a fixed Amount when
        /// UseModulo is set.
        /// </summary>
        public void GenerateCardAmount(out CardID cardID, out long amount)
        {
            cardID = Type == RewardType.Specific ? CardID : GetCardWithRarity(Rarity, IncludeLockedCards);
            amount = IsRandom ? MathHelper.RandomRange(MinAmount, MaxAmount) : Amount;

            if (UseModulo)
            {
                amount = amount - (amount % Modulo);
            }
        }

        private CardID GetCardWithRarity(PlayerRarityTag rarity, bool includeLockedCards)
        {
            return CardUtils.GetCardWithRarity(rarity, includeLockedCards);
        }
    }
}
