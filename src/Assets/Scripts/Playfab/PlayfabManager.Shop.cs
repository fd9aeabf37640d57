using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private readonly Signal _signalOnPlayerInfoLoaded = new Signal();

        /// <summary>
        /// The player's display name; null until the player's info has been loaded.
        /// </summary>
        public string PlayerName { get; private set; }

        /// <summary>
        /// Dispatched when the player's info (the name) has been loaded from the server.
        /// </summary>
        public Signal SignalOnPlayerInfoLoaded
        {
            get { return _signalOnPlayerInfoLoaded; }
        }

        /// <summary>
        /// Asks the server to put the chest into the slot (cloud script "AddChestToPlayer").
        /// </summary>
        public void AddChestToPlayer(ChestSlotID slotID, ChestID chestID, bool instantOpen)
        {
            ExecuteCloudScript("AddChestToPlayer", new Dictionary<string, object>
            {
                { "SlotId", slotID.ToString() },
                { "ChestId", chestID.ToString() },
                { "InstantOpen", instantOpen }
            });
        }

        /// <summary>
        /// Counts a finished match for the daily quest on the server (cloud script
        /// "AfterMatchDailyQuestUpdate").
        /// </summary>
        public void AfterMatchDailyQuest()
        {
            ExecuteCloudScript("AfterMatchDailyQuestUpdate", null);
        }

        /// <summary>
        /// Tells the server that the player watched a rewarded video (cloud script
        /// "LogUseVideoReward").
        /// </summary>
        public void LogUseVideoReward()
        {
            ExecuteCloudScript("LogUseVideoReward", null);
        }

        /// <summary>
        /// Asks the server for the offers' period (cloud script "ResetPeriodData"), at sign-in and
        /// when the period ends: a new one when the last has ended, else the seconds left.
        /// </summary>
        public void ResetPlayerPeriodData()
        {
            ExecuteCloudScript("ResetPeriodData", null);
        }

        private bool _preventNextResync;

        /// <summary>
        /// Validates a store purchase's receipt on the server. The answer comes to onResult: the
        /// product, whether it was validated and, if not, the server's error code.
        /// </summary>
        public void ValidateStorePurchase(Product product, Action<Product, bool, string> onResult)
        {
            var receipt = JsonWrapper.DeserializeObject<JsonObject>(product.receipt);
            object store, payload;
            if (!receipt.TryGetValue("Store", out store) || (string) store != "GooglePlay" || !receipt.TryGetValue("Payload", out payload))
            {
                onResult(product, false, "UnsupportedStore");
                return;
            }

            var googlePlay = JsonWrapper.DeserializeObject<JsonObject>((string) payload);
            var request = new ValidateGooglePlayPurchaseRequest
            {
                ReceiptJson = (string) googlePlay["json"],
                Signature = (string) googlePlay["signature"]
            };
            PlayFabClientAPI.ValidateGooglePlayPurchase(request,
                result => onResult(product, true, null),
                error => onResult(product, false, error.Error.ToString()));
        }

        /// <summary>
        /// A store purchase takes the player out of the game: the resync on coming back is skipped
        /// once, as the purchase syncs the data itself.
        /// </summary>
        public void PreventNextResyncOnUnpause()
        {
            _preventNextResync = true;
        }

        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                if (_preventNextResync)
                    _preventNextResync = false;
                else
                    ResyncData();
            }
        }

        /// <summary>
        /// Loads again from the server the bundles of its catalog and the player's balances.
        /// </summary>
        public void ResyncData()
        {
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), OnCatalogLoaded, OnApiError);
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), OnInventoryLoaded, OnApiError);
        }

        private static void OnCatalogLoaded(GetCatalogItemsResult result)
        {
            var abbreviations = Currency.Instance.Abbreviations;
            Currency.Instance.Bundles.Clear();
            foreach (CatalogItem item in result.Catalog)
            {
                if (item.Bundle == null)
                    continue;
                var bundle = new BundleInfo { ID = item.ItemId };
                if (item.Bundle.BundledVirtualCurrencies != null)
                {
                    foreach (var currency in item.Bundle.BundledVirtualCurrencies)
                        bundle.ContentCurrencies.Add(new CurrencyAmount(CurrencyUtils.SaveIDtoID(abbreviations[currency.Key]), currency.Value));
                }
                if (item.Bundle.BundledItems != null)
                {
                    foreach (string itemID in item.Bundle.BundledItems)
                    {
                        int count;
                        bundle.ContentItems.TryGetValue(itemID, out count);
                        bundle.ContentItems[itemID] = count + 1;
                    }
                }
                Currency.Instance.Bundles.Add(bundle);
            }
        }

        private static void OnInventoryLoaded(GetUserInventoryResult result)
        {
            var abbreviations = Currency.Instance.Abbreviations;
            foreach (var currency in result.VirtualCurrency)
            {
                if (abbreviations.ContainsKey(currency.Key))
                    Currency.Instance.SetCurrencyLocal(CurrencyUtils.SaveIDtoID(abbreviations[currency.Key]), currency.Value);
            }
            Instance.SignalOnDataSyncDone.Dispatch();
        }

        /// <summary>
        /// Asks the server for what a bought product adds beside its bundle (cloud script
        /// "BuyInstantChests").
        /// </summary>
        public void BuyInstantChests(string productID)
        {
            ExecuteCloudScript("BuyInstantChests", new Dictionary<string, object> { { "ProductId", productID } });
        }

        /// <summary>
        /// Tells the server that a video fed the piggy bank, with the balance it now holds (cloud
        /// script "PigVideoCompleted").
        /// </summary>
        public void PigVideoCompleted()
        {
            ExecuteCloudScript("PigVideoCompleted", new Dictionary<string, object> { { "Balance", PiggyBankManager.Instance.Balance } });
        }

        /// <summary>
        /// Claims the piggy bank's balance on the server (cloud script "ClaimPiggyBank"); onClaimed
        /// gets the version of the piggy bank data the claim wrote. The balances are then synced.
        /// </summary>
        public void ClaimPiggyBank(int balance, Action<uint> onClaimed)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimPiggyBank",
                FunctionParameter = new Dictionary<string, object> { { "Balance", balance } }
            };
            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                var answer = result.FunctionResult as JsonObject;
                object dataVersion;
                if (answer != null && answer.TryGetValue("DataVersion", out dataVersion))
                    onClaimed(Convert.ToUInt32(dataVersion));
                OnCloudScriptResult(result);
            }, OnApiError);
        }

        /// <summary>
        /// Asks the server for the timed offers it makes the player (cloud script
        /// "CheckAvailableOffers"); the answer fills ServerSpecialOfferManager and its timers.
        /// </summary>
        public void CheckAvailableOffers()
        {
            ExecuteCloudScript("CheckAvailableOffers", null);
        }

        /// <summary>
        /// Buys the server's offer (cloud script "BuySpecialOffer"); the balances and the offers
        /// are then loaded again.
        /// </summary>
        public void BuySpecialOffer(string offerID)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "BuySpecialOffer",
                FunctionParameter = new Dictionary<string, object> { { "OfferId", offerID } }
            };
            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                OnCloudScriptResult(result);
                ResyncData();
                CheckAvailableOffers();
            }, OnApiError);
        }
    }
}
