using System;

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
    }
}
