using System;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// What a bundle (a store product) holds, as the server's catalog lists it.
    /// </summary>
    [Serializable]
    public class BundleInfo
    {
        public string ID;
        public List<CurrencyAmount> ContentCurrencies = new List<CurrencyAmount>();

        /// <summary>
        /// The items the bundle holds (a shield, say) and how many of each.
        /// </summary>
        public Dictionary<string, int> ContentItems = new Dictionary<string, int>();
    }
}
