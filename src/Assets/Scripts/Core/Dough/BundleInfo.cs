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
    }
}
