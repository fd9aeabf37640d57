using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;

namespace Assets.Scripts.Data.ConditionalReward
{
    public static class ConditionalRewardExtensions
    {
        /// <summary>
        /// The least and the most of one kind of item that a reward gives.
        /// </summary>
        public struct Range<T>
        {
            public T Min;
            public T Max;
        }

        /// <summary>
        /// What a reward gives, by kind: coins and cards by rarity.
        /// </summary>
        public class Amounts
        {
            public Range<long> Coins;
            public Range<int> CommonCards;
            public Range<int> RareCards;
            public Range<int> EpicCards;
        }

        /// <summary>
        /// Counts the reward's coins and its cards by rarity. The amounts are fixed, so the least
        /// and the most are the same.
        /// </summary>
        public static Amounts CountRewards(this ConditionalRewardLevel3 reward)
        {
            var amounts = new Amounts();
            foreach (CurrencyAmount currency in reward.Currencies)
            {
                if (currency.ID == CurrencyID.Coins)
                {
                    amounts.Coins.Min += currency.Value;
                    amounts.Coins.Max += currency.Value;
                }
            }

            foreach (CardAmount card in reward.Cards)
            {
                PlayerRarityTag rarity = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(card.CardID).RarityTag;
                if (rarity == PlayerRarityTag.Common)
                {
                    amounts.CommonCards.Min += card.Amount;
                    amounts.CommonCards.Max += card.Amount;
                }
                else if (rarity == PlayerRarityTag.Rare)
                {
                    amounts.RareCards.Min += card.Amount;
                    amounts.RareCards.Max += card.Amount;
                }
                else if (rarity == PlayerRarityTag.Epic)
                {
                    amounts.EpicCards.Min += card.Amount;
                    amounts.EpicCards.Max += card.Amount;
                }
            }

            return amounts;
        }
    }
}
