using System.Collections.Generic;
using System.Linq;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// The player's currency balances. The "Local" calls change only the balance kept here (the
    /// server makes the same change in its own call); the others also change it on the server.
    /// </summary>
    public class Currency : Singleton<Currency>
    {
        /// <summary>
        /// The contents of each bundle (store product) as the server's catalog lists them.
        /// </summary>
        public List<BundleInfo> Bundles = new List<BundleInfo>();

        /// <summary>
        /// The named prices, as the server's title data ("Prices") gives them at sign-in.
        /// </summary>
        private static readonly Dictionary<PriceNames, CurrencyAmount> Prices = new Dictionary<PriceNames, CurrencyAmount>();

        public static void SetPrice(PriceNames priceName, CurrencyAmount price)
        {
            Prices[priceName] = price;
        }

        /// <summary>
        /// The server's code of each currency.
        /// </summary>
        private static readonly Dictionary<CurrencyID, string> ServerCodes = new Dictionary<CurrencyID, string>
        {
            { CurrencyID.Coins, "CO" }, { CurrencyID.Diamonds, "DI" }, { CurrencyID.Energy, "EN" }, { CurrencyID.Shields, "SH" }
        };

        private readonly Dictionary<CurrencyID, long> _balances = new Dictionary<CurrencyID, long>();

        private readonly Signal<long, long, Vector3> _signalOnCoinsChange = new Signal<long, long, Vector3>();

        /// <summary>
        /// Dispatched when the player gains or spends coins: the new balance, the change (negative
        /// when spent) and where on screen it happened.
        /// </summary>
        public Signal<long, long, Vector3> SignalOnCoinsChange
        {
            get { return _signalOnCoinsChange; }
        }

        /// <summary>
        /// The save ID (see CurrencyUtils.SaveIDtoID) of each server currency code.
        /// </summary>
        public Dictionary<string, string> Abbreviations
        {
            get { return ServerCodes.ToDictionary(pair => pair.Value, pair => pair.Key.ToString()); }
        }

        public long Coins
        {
            get { return GetCurrency(CurrencyID.Coins); }
        }

        /// <summary>
        /// A copy of the named price.
        /// </summary>
        public static CurrencyAmount GetPrice(PriceNames priceName)
        {
            var price = Prices[priceName];
            return new CurrencyAmount(price.ID, price.Value);
        }

        public long GetCurrency(CurrencyID id)
        {
            long balance;
            _balances.TryGetValue(id, out balance);
            return balance;
        }

        public void AddCurrencies(List<CurrencyAmount> amounts)
        {
            foreach (var amount in amounts)
            {
                ChangeBalance(amount.ID, amount.Value);
                var request = new AddUserVirtualCurrencyRequest { VirtualCurrency = ServerCodes[amount.ID], Amount = (int) amount.Value };
                PlayFabClientAPI.AddUserVirtualCurrency(request, null, OnServerError);
            }
        }

        /// <summary>
        /// Adds the amount as a reward shown at the given screen position.
        /// </summary>
        public void AddCurrency(CurrencyAmount amount, Vector3 position)
        {
            AddCurrencies(new List<CurrencyAmount> { amount });
        }

        public void SpendCurrency(CurrencyAmount amount)
        {
            SpendCurrencyLocal(amount.ID, amount.Value);
            var request = new SubtractUserVirtualCurrencyRequest { VirtualCurrency = ServerCodes[amount.ID], Amount = (int) amount.Value };
            PlayFabClientAPI.SubtractUserVirtualCurrency(request, null, OnServerError);
        }

        public void SpendCurrencyLocal(CurrencyAmount amount)
        {
            SpendCurrencyLocal(amount.ID, amount.Value);
        }

        public void SpendCurrencyLocal(CurrencyID id, long value)
        {
            ChangeBalance(id, -value);
        }

        public void AddCurrencyLocal(CurrencyAmount amount)
        {
            ChangeBalance(amount.ID, amount.Value);
        }

        public void AddCurrencyLocal(CurrencyID id, long value)
        {
            ChangeBalance(id, value);
        }

        /// <summary>
        /// Sets the balance to the server's (a resync): a correction, so no change is signalled.
        /// </summary>
        public void SetCurrencyLocal(CurrencyID id, long value)
        {
            _balances[id] = value;
        }

        private void ChangeBalance(CurrencyID id, long difference)
        {
            _balances[id] = GetCurrency(id) + difference;
            if (id == CurrencyID.Coins)
            {
                _signalOnCoinsChange.Dispatch(_balances[id], difference, Vector3.zero);
            }
        }

        /// <summary>
        /// The bundle's contents, or an empty bundle when the catalog does not list it.
        /// </summary>
        public BundleInfo GetBundleInfo(string bundleID)
        {
            return Bundles.Find(b => b.ID == bundleID) ?? new BundleInfo { ID = bundleID };
        }

        private static void OnServerError(PlayFabError error)
        {
            Debug.LogError(error.GenerateErrorReport());
        }
    }
}
