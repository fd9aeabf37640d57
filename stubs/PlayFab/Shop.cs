// Stand-in for the PlayFab client SDK's virtual currency, catalog, inventory and receipt calls (see
// PlayFab.cs): the server holds each player's balances by currency code and changes them as asked. Its
// catalog is the title's, PlayFabCatalog.json next to the game's code. A receipt is refused unless a
// test's own call, PlayFabServer.AcceptNextReceipt(), makes the next one valid; a valid receipt grants
// the bought item's bundle. The shop's cloud scripts answer from the call's arguments, the title's data
// (TitleData.json) and the data held.
// The timed server offers are the title's data "ServerOffers": each runs for its "Seconds" from the
// player's first asking (kept in the player's data), until it is bought.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        /// <summary>Each player's virtual currency balances by code, by player id.</summary>
        internal static readonly Dictionary<string, Dictionary<string, int>> VirtualCurrency = new Dictionary<string, Dictionary<string, int>>();

        internal static Dictionary<string, int> CurrencyOf(string playerId)
        {
            Dictionary<string, int> balances;
            if (!VirtualCurrency.TryGetValue(playerId, out balances)) VirtualCurrency[playerId] = balances = new Dictionary<string, int>();
            return balances;
        }

        internal static ModifyUserVirtualCurrencyResult ChangeCurrency(string player, string code, int change)
        {
            var balances = CurrencyOf(player);
            int balance;
            balances.TryGetValue(code, out balance);
            balances[code] = balance + change;
            return new ModifyUserVirtualCurrencyResult { PlayFabId = player, VirtualCurrency = code, BalanceChange = change, Balance = balance + change };
        }

        internal static int AcceptedReceipts;
        private static List<CatalogItem> catalog;

        /// <summary>A test's call: the next receipt sent for validation is valid.</summary>
        public static void AcceptNextReceipt() { AcceptedReceipts++; }

        /// <summary>The title's catalog: PlayFabCatalog.json ({"Catalog":[{"ItemId":...,"Bundle":{...}}]}).</summary>
        internal static List<CatalogItem> Catalog
        {
            get
            {
                if (catalog != null) return catalog;
                var path = Path.Combine(AppContext.BaseDirectory, "PlayFabCatalog.json");
                catalog = File.Exists(path) ? JsonConvert.DeserializeObject<GetCatalogItemsResult>(File.ReadAllText(path)).Catalog : new List<CatalogItem>();
                return catalog;
            }
        }

        static partial void AddShopFunctions()
        {
            // What a product adds beside its bundle, as the title's data "InstantChests" holds it by
            // product id ({"NoChestTimers": {"Seconds"}, "IncomeMultiplier": {"Multiplier", "Seconds"}}).
            Functions["BuyInstantChests"] = (player, parameter) =>
            {
                object added;
                return JsonWrapper.DeserializeObject<JsonObject>(TitleData["InstantChests"]).TryGetValue(Arg(parameter, "ProductId"), out added) ? added : new JsonObject();
            };
            // The offers' period, its end held in the player's data: while it runs, its seconds left
            // ("FAIL" once its free chest is taken, else the period's "PeriodSeconds" left, which
            // brings the chest); once over or never begun, a new one of the title's "PeriodSeconds".
            Functions["ResetPeriodData"] = (player, parameter) =>
            {
                string end;
                long left = DataOf(player).TryGetValue("PeriodEnd", out end) ? (long)TimeSpan.FromTicks(long.Parse(end) - DateTime.UtcNow.Ticks).TotalSeconds : 0L;
                if (left > 0) return new JsonObject { { DataOf(player).ContainsKey("FreeChestTaken") ? "FAIL" : "PeriodSeconds", left } };
                DataOf(player).Remove("FreeChestTaken");
                long seconds = long.Parse(TitleData["PeriodSeconds"]);
                DataOf(player)["PeriodEnd"] = (DateTime.UtcNow.Ticks + TimeSpan.FromSeconds(seconds).Ticks).ToString();
                return new JsonObject { { "PeriodSeconds", seconds } };
            };
            // The piggy bank's balance as the call sends it, kept in the player's data.
            Functions["PigVideoCompleted"] = (player, parameter) =>
            {
                int balance = Convert.ToInt32(((IDictionary<string, object>)parameter)["Balance"]);
                DataOf(player)["PiggyBankBalance"] = balance.ToString();
                return balance;
            };
            Functions["CheckAvailableOffers"] = (player, parameter) =>
            {
                var offers = new JsonArray();
                offers.AddRange(ServerOffers(player));
                return offers;
            };
            Functions["BuySpecialOffer"] = BuySpecialOffer;
            // The claimed balance goes to the player's coins; the piggy bank data gets a new version.
            Functions["ClaimPiggyBank"] = (player, parameter) =>
            {
                ChangeCurrency(player, "CO", Convert.ToInt32(((IDictionary<string, object>)parameter)["Balance"]));
                string stored;
                long version = DataOf(player).TryGetValue("PiggyBankDataVersion", out stored) ? long.Parse(stored) + 1 : 1;
                DataOf(player)["PiggyBankDataVersion"] = version.ToString();
                return new JsonObject { { "DataVersion", version } };
            };
        }

        /// <summary>
        /// The title's server offers still running for the player, each with its "timeRemaining" in
        /// seconds; the first asking starts an offer's time, and a bought offer is not offered again.
        /// </summary>
        private static List<JsonObject> ServerOffers(string player)
        {
            string offers;
            var data = DataOf(player);
            var running = new List<JsonObject>();
            if (!TitleData.TryGetValue("ServerOffers", out offers)) return running;
            foreach (var offer in JArray.Parse(offers).OfType<JObject>())
            {
                string key = "ServerOffer_" + offer["ID"], started;
                if (!data.TryGetValue(key, out started)) data[key] = started = DateTime.UtcNow.Ticks.ToString();
                if (started == "Bought") continue;
                long remaining = (long)offer["Seconds"] - (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - long.Parse(started)).TotalSeconds;
                if (remaining <= 0) continue;
                var answer = JsonWrapper.DeserializeObject<JsonObject>(offer.ToString());
                answer["timeRemaining"] = remaining;
                running.Add(answer);
            }
            return running;
        }

        /// <summary>
        /// Buys the running offer "OfferId" for its price ("To") in diamonds (DI): answers its coin
        /// multiplier for its hours ("IncomeMultiplier") and its "offerID"; "Fail" when it is not
        /// running or the balance is short.
        /// </summary>
        private static object BuySpecialOffer(string player, object parameter)
        {
            string id = Arg(parameter, "OfferId");
            var offer = ServerOffers(player).FirstOrDefault(o => (string)o["ID"] == id);
            if (offer == null) return new JsonObject { { "Fail", "NoOffer" } };
            int balance;
            CurrencyOf(player).TryGetValue("DI", out balance);
            int price = Convert.ToInt32(((JsonObject)offer["price"])["To"]);
            if (balance < price) return new JsonObject { { "Fail", "InsufficientFunds" } };
            ChangeCurrency(player, "DI", -price);
            DataOf(player)["ServerOffer_" + id] = "Bought";
            var multiplier = new JObject { { "Multiplier", Convert.ToInt32(offer["multiplier"]) }, { "Seconds", Convert.ToInt64(offer["effectDuration"]) * 3600 } };
            return new JsonObject { { "IncomeMultiplier", multiplier.ToString(Formatting.None) }, { "offerID", id } };
        }
    }

    public static partial class PlayFabClientAPI
    {
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                var result = PlayFabServer.ChangeCurrency(player, request.VirtualCurrency, request.Amount);
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>Refused when the balance is lower than the amount.</summary>
        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                int balance;
                PlayFabServer.CurrencyOf(player).TryGetValue(request.VirtualCurrency, out balance);
                if (balance < request.Amount)
                {
                    errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.Unknown, ErrorMessage = "InsufficientFunds" });
                    return;
                }
                var result = PlayFabServer.ChangeCurrency(player, request.VirtualCurrency, -request.Amount);
                resultCallback?.Invoke(result);
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                resultCallback?.Invoke(new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(PlayFabServer.CurrencyOf(player)) });
            });
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player => resultCallback?.Invoke(new GetCatalogItemsResult { Catalog = PlayFabServer.Catalog }));
        }

        /// <summary>Refused (InvalidReceipt) unless a test accepted the next receipt; a valid one grants the product's bundle.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                if (PlayFabServer.AcceptedReceipts == 0)
                {
                    errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.InvalidReceipt, ErrorMessage = "Receipt is not valid" });
                    return;
                }
                PlayFabServer.AcceptedReceipts--;
                var productId = (string)JsonWrapper.DeserializeObject<JsonObject>(request.ReceiptJson)["productId"];
                var item = PlayFabServer.Catalog.Find(i => i.ItemId == productId);
                if (item != null && item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null)
                    foreach (var currency in item.Bundle.BundledVirtualCurrencies) PlayFabServer.ChangeCurrency(player, currency.Key, (int)currency.Value);
                resultCallback?.Invoke(new ValidateGooglePlayPurchaseResult());
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class SubtractUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string PlayFabId;
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public Dictionary<string, int> VirtualCurrency;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public CatalogItemBundleInfo Bundle;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult
    {
    }
}
