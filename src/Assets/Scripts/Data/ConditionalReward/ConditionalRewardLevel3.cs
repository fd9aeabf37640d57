using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Data.ConditionalReward
{
    /// <summary>
    /// The currencies and cards of a reward.
    /// </summary>
    [Serializable]
    public class ConditionalRewardLevel3
    {
        public List<CurrencyAmount> Currencies = new List<CurrencyAmount>();
        public List<CardAmount> Cards = new List<CardAmount>();

        /// <summary>
        /// Adds new amounts (not the reward's own objects, so the caller may change them) to the
        /// lists. With merge, an amount of a currency or card already listed is added to that
        /// entry.
        /// </summary>
        public void GenerateRewards(ref List<CurrencyAmount> currencies, ref List<CardAmount> cards, bool merge)
        {
            if (currencies == null)
            {
                currencies = new List<CurrencyAmount>();
            }

            if (cards == null)
            {
                cards = new List<CardAmount>();
            }

            foreach (CurrencyAmount currency in Currencies)
            {
                CurrencyAmount listed = merge ? currencies.Find(c => c.ID == currency.ID) : null;
                if (listed != null)
                {
                    listed.Value += currency.Value;
                }
                else
                {
                    currencies.Add(new CurrencyAmount(currency.ID, currency.Value));
                }
            }

            foreach (CardAmount card in Cards)
            {
                CardAmount listed = merge ? cards.Find(c => c.CardID == card.CardID) : null;
                if (listed != null)
                {
                    listed.Amount += card.Amount;
                }
                else
                {
                    cards.Add(new CardAmount(card.CardID, card.Amount));
                }
            }
        }
    }
}
