using System;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// An amount of one currency.
    /// </summary>
    [Serializable]
    public class CurrencyAmount
    {
        public CurrencyID ID;
        public long Value;

        public CurrencyAmount(CurrencyID id, long value)
        {
            ID = id;
            Value = value;
        }

        public static CurrencyAmount GetNew(CurrencyID id, long value)
        {
            return new CurrencyAmount(id, value);
        }

        /// <summary>
        /// Adds the value to the list's amount of the same currency, or as a new amount.
        /// </summary>
        public static void AddCurrencyAmount(ref List<CurrencyAmount> amounts, CurrencyID id, long value)
        {
            CurrencyAmount listed = amounts.Find(a => a.ID == id);
            if (listed != null)
            {
                listed.Value += value;
            }
            else
            {
                amounts.Add(new CurrencyAmount(id, value));
            }
        }
    }
}
