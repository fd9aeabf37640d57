using System;

namespace Assets.Scripts.Core.Dough
{
    public static class CurrencyUtils
    {
        /// <summary>
        /// The currency of a save ID (its name, "Coins" say), as Currency.Abbreviations gives it
        /// for a server code.
        /// </summary>
        public static CurrencyID SaveIDtoID(string saveID)
        {
            return (CurrencyID) Enum.Parse(typeof(CurrencyID), saveID);
        }
    }
}
