/*
 * Sets up the shop: the managers the store needs, the shop and offer windows, and the main
 * screen's shop buttons, with offers, piggy bank tiers and subscriptions read from Offers.json.
 * AddShopManagers maps every product of the default catalog to the way its reward is given and
 * hands that listener to the IAPManager. It then builds the offer, piggy bank, server offer and
 * subscription managers with their timers. AddShopWindows makes its purchase buttons through Buy,
 * which gives them fresh events so the windows' validation handlers can be added as persistent
 * listeners. Special offers become RewardPack instances through RewardPackOf, whose converter
 * picks each condition's class from its Type field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Mobile;
using Assets.Scripts.Mobile.Purchasing;
using Assets.Scripts.Objects;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows;
using DorlaVia.I2Utils;
using DorlaVia.Purchasing;
using DorlaVia.Timer;
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The shop's part of the scenes: the store and its purchase listener, the offers, the piggy bank
    /// and the server offers in the managers; the shop, special offer and switch offer windows; the
    /// shop buttons of the main screen. Offers and piggy bank tiers come from Offers.json.
    /// </summary>
    public static partial class Scenes
    {
        static partial void AddShopManagers(Transform managers)
        {
            // Ensure adds each of these only if none is found, so one already present is not
            // duplicated.
            Ensure<Currency>(managers);
            Ensure<TimerManager>(managers);
            Ensure<MobileManager>(managers);
            Ensure<GAWrapper>(managers);
            var data = DataFile("Offers.json");
            // Tier definitions keyed by tier ID. They are used both to pick out piggy bank
            // products for the listener and by the PiggyBankManager.
            var tiers = data["PiggyBankTiers"].ToObject<Dictionary<string, PiggyBankTierDefinition>>();

            // The reward handling for all other products: the purchase is validated, and the
            // reward is applied once it is validated.
            var validated = ScriptableObject.CreateInstance<PlayfabAutoInstantChestReward>();
            validated.ValidatePurchase = true;
            validated.ApplyRewardTime = RewardingMethod.OnValidated;
            // The piggy bank's receipt is validated by its claimer.
            var piggy = ScriptableObject.CreateInstance<PlayfabAutoInstantChestReward>();
            piggy.ApplyRewardTime = RewardingMethod.OnValidated;
            // Every product in the default catalog gets an entry: piggy when some tier's ProductID
            // equals the product's id, validated otherwise.
            var listener = Make<PlayfabPurchaseListener>("PlayfabPurchaseListener", l => l.PurchaseDefinitions = ProductCatalog.LoadDefaultCatalog().allProducts
                .Select(p => new RewardForPurchase { ProductID = new ProductID { ID = p.id }, Reward = tiers.Values.Any(t => t.ProductID == p.id) ? piggy : validated })
                .ToArray(), managers);
            Make<IAPManager>("IAPManager", m => m.PurchaseListeners = new List<APurchaseListener> { listener }, managers);

            // Timers are identified by TimerID. OfferManager gets both timers, and each entry of
            // SpecialOffers becomes a RewardPack.
            var offerTimer = Make<SpecialOfferTimer>("SpecialOfferTimer", t => t.TimerID = "SpecialOffer", managers);
            var periodTimer = Make<TimerController>("OfferPeriodTimer", t => t.TimerID = "OfferPeriod", managers);
            Make<OfferManager>("OfferManager", o =>
            {
                o.SpecialOfferTimer = offerTimer;
                o.PeriodTimer = periodTimer;
                o.SpecialOffers = data["SpecialOffers"].Select(RewardPackOf).ToList();
            }, managers);
            Make<SpecialOfferTimers>("SpecialOfferTimers", null, managers);

            Make<PiggyBankManager>("PiggyBankManager", p =>
            {
                // TierIDs keep the order given in the JSON, while TierDefinitions is the keyed
                // map.
                p.TierIDs = data["PiggyBankTierIDs"].ToObject<List<string>>();
                p.TierDefinitions = tiers;
                var prefabs = new GameObject("Prefabs");
                // The holder is inactive, so the button kept as PiggyBankButtonPrefab stays
                // inactive and out of view under it.
                prefabs.SetActive(false);
                prefabs.transform.SetParent(p.transform, false);
                p.PiggyBankButtonPrefab = Make<PiggyBankButton>("PiggyBankButton", null, prefabs.transform).gameObject;
                p.PiggyBankButtonPrefab.AddComponent<PiggyBankAnimEventHandler>();
                // Private fields are set through SetField: no windows are ignored, and the piggy
                // bank is kept out of the special offer and switch offer windows.
                SetField(p, "_ignoreWindows", new WindowID[0]);
                SetField(p, "_doNotShowPiggyBankInWindows", new[] { WindowID.SpecialOfferWindow, WindowID.SwitchOfferWindow });
            }, managers);

            ((PSLTimerManager)TimerManager.Instance).ServerSpecialOfferTimers = Make<ServerSpecialOfferTimers>("ServerSpecialOfferTimers", t =>
            {
                t.Timer1 = Make<TimerController>("ServerOfferTimer1", c => c.TimerID = "ServerOffer1", t.transform);
                t.Timer2 = Make<TimerController>("ServerOfferTimer2", c => c.TimerID = "ServerOffer2", t.transform);
            }, managers);
            Make<ServerSpecialOfferManager>("ServerSpecialOfferManager", null, managers);
            Make<SubscriptionsManager>("SubscriptionsManager", m => m.Subscriptions = data["Subscriptions"].ToObject<List<SubscriptionsManager.Subscription>>(), managers);
        }

        static partial void AddShopWindows(List<WindowManager.WindowPrefab> windows, Transform parent)
        {
            windows.Add(Window<NewShopWindowController>(WindowID.ShopWindow, parent, false, shop =>
            {
                // Buttons and pages follow the enum's order, so TabPages[i] is the page of the
                // i-th Tab value. Indexes 0 to 2 are used as the diamonds, coins and offers pages,
                // and index 3 takes the instant chests button.
                var tabs = (NewShopWindowController.Tab[]) Enum.GetValues(typeof(NewShopWindowController.Tab));
                shop.TabButtons = tabs.Select(tab => Make<ShopTabButton>(tab + "Tab", b => b.gameObject.AddComponent<Button>(), shop.transform)).ToArray();
                shop.TabPages = tabs.Select(tab => new GameObject(tab + "Page")).ToArray();
                foreach (var page in shop.TabPages)
                    page.transform.SetParent(shop.transform, false);
                Transform diamonds = shop.TabPages[0].transform, coins = shop.TabPages[1].transform, offers = shop.TabPages[2].transform;
                // Each Buy call uses the product ID both as the object's name and as its
                // ProductID.
                Buy<CurrencyPurchaseButton>("diamonds_pack", diamonds, b => b.displayAmount = Make<CurrencyDisplay>("Amount", null, b.transform));
                Buy<CurrencyPurchaseButton>("coins_pack_small", coins, b => b.displayAmount = Make<CurrencyDisplay>("Amount", null, b.transform));
                Buy<CurrencyPurchaseButton>("coins_pack_big", coins, b => b.displayAmount = Make<CurrencyDisplay>("Amount", null, b.transform));
                Buy<PurchaseButton>("coin_multiplier", coins);
                Buy<PurchaseButton>("instant_chests", shop.TabPages[3].transform);
                // A button on the coins page that opens the shop on its Diamonds tab.
                Make<OpenShopWindowButton>("GetDiamonds", b =>
                {
                    b.gameObject.AddComponent<Button>();
                    b.InShop = true;
                    b.TabToOpen = NewShopWindowController.Tab.Diamonds;
                }, coins);
                shop.SpecialOfferDisplay = Make<ShopSpecialOfferDisplay>("SpecialOffer", null, offers);
                // The special offer button's validation result goes to the shop through a
                // persistent listener, which needs the event that Buy created.
                shop.SpecialOfferPurchaseButton = Buy<PurchaseButton>("SpecialOfferBuy", shop.SpecialOfferDisplay.transform);
                shop.SpecialOfferPurchaseButton.OnValidationResult.AddPersistentListener((UnityAction<Product, bool, string>)shop.OnSpecialOfferValidationResult);
                shop.CardOffersPanel = new GameObject("CardOffers");
                shop.CardOffersPanel.transform.SetParent(offers, false);
                Make<RestorePurchasesButton>("RestorePurchases", b => b.gameObject.AddComponent<Button>(), shop.transform);
                new GameObject("Foreground").transform.SetParent(Content(shop.transform), false);
            }));

            windows.Add(Window<SpecialOfferWindowController>(WindowID.SpecialOfferWindow, parent, false, w =>
            {
                w.Item1 = Make<OfferItem>("Item1", i => i.CurrencyDisplay = Make<CurrencyDisplay>("Amount", null, i.transform), w.transform);
                w.Item2 = Make<OfferItem>("Item2", i => i.CurrencyDisplay = Make<CurrencyDisplay>("Amount", null, i.transform), w.transform);
                w.Title = Make<Localize>("Title", l => l.gameObject.AddComponent<TextMeshProUGUI>(), w.transform);
                w.StarterPackTerm = new I2TermSelector { Term = "Offers/StarterPack" };
                w.SpecialOfferTerm = new I2TermSelector { Term = "Offers/SpecialOffer" };
                w.IAPPurchaseButton = Buy<PurchaseButton>("Buy", w.transform);
                // The Button that Buy added to the same object.
                w.PurchaseButton = w.IAPPurchaseButton.GetComponent<Button>();
                // The window's OnValidationResult listens to its purchase button's validation result.
                w.IAPPurchaseButton.OnValidationResult.AddPersistentListener((UnityAction<Product, bool, string>)w.OnValidationResult);
                new GameObject("Foreground").transform.SetParent(Content(w.transform), false);
            }));

            windows.Add(Window<ServerSpecialOfferWindowController>(WindowID.ServerSpecialOfferWindow, parent, false,
                w => w.OfferDisplay = Make<CoinsIncomeOfferDisplay>("Offer", d => d.Price = Make<CurrencyDisplay>("Price", null, d.transform), w.transform)));

            windows.Add(Window<SwitchOfferWindowController>(WindowID.SwitchOfferWindow, parent, false, w =>
            {
                w.BuyButtonDisplay = Make<CurrencyDisplay>("Price", null, w.transform);
                w.BuyButton = Make<Button>("BuyButton", null, w.transform);
                // The price label sits under the buy button and shows the switch card price.
                Make<PriceDisplay>("PriceLabel", d => d.PriceName = PriceNames.SwitchCardPrice, w.BuyButton.transform);
            }));
        }

        static partial void AddShopMainScreen(Transform screen)
        {
            OpenWindowButton("ServerOfferButton", WindowID.ServerSpecialOfferWindow, screen);
            Make<OpenShopWindowButton>("ShopButton", b =>
            {
                b.gameObject.AddComponent<Button>();
                // The main screen's shop buttons open the shop on the Coins tab or the Offers tab.
                b.TabToOpen = NewShopWindowController.Tab.Coins;
            }, screen);
            Make<OpenShopWindowButton>("OffersButton", b =>
            {
                b.gameObject.AddComponent<Button>();
                b.TabToOpen = NewShopWindowController.Tab.Offers;
            }, screen);
        }

        private static void Ensure<T>(Transform managers) where T : Component
        {
            // FindObjectOfType looks only at active objects, so an existing but inactive component
            // does not stop another from being made. The new object is named after the type.
            if (UnityEngine.Object.FindObjectOfType<T>() == null)
                Make<T>(typeof(T).Name, null, managers);
        }

        /// <summary>A purchase button of the product, with its inspector events.</summary>
        private static T Buy<T>(string productID, Transform parent, Action<T> configure = null) where T : PurchaseButton
        {
            // The product ID names the object. The events are new instances, so callers can add
            // persistent listeners to them. configure runs last, when ProductID and the events are
            // already set.
            return Make<T>(productID, b =>
            {
                b.gameObject.AddComponent<Button>();
                b.ProductID = productID;
                b.OnPurchaseResult = new PurchaseDisplay.OnPurchaseResultEvent();
                b.OnValidationResult = new PurchaseDisplay.OnValidationResultEvent();
                configure?.Invoke(b);
            }, parent);
        }

        /// <summary>The window's Content child, where the piggy bank button goes (under Foreground).</summary>
        private static Transform Content(Transform window)
        {
            // Makes a new child on every call; nothing checks for an existing Content.
            var content = new GameObject("Content");
            content.transform.SetParent(window, false);
            return content.transform;
        }

        /// <summary>A special offer of Offers.json; its conditions name their type ("Type").</summary>
        private static RewardPack RewardPackOf(JToken json)
        {
            // RewardPack is a ScriptableObject, so it is made with CreateInstance and then filled
            // with PopulateObject. The converter handles each OfferCondition value inside it.
            var pack = ScriptableObject.CreateInstance<RewardPack>();
            JsonConvert.PopulateObject(json.ToString(), pack, new JsonSerializerSettings { Converters = { new ConditionConverter() } });
            return pack;
        }

        private class ConditionConverter : JsonConverter<OfferCondition>
        {
            public override OfferCondition ReadJson(JsonReader reader, Type objectType, OfferCondition existing, bool hasExisting, JsonSerializer serializer)
            {
                // The class name is OfferCondition's namespace plus the Type field, looked up in
                // OfferCondition's assembly, so a Type of X gives Namespace.X. The instance is
                // filled from the same JSON through a fresh reader, because JObject.Load has
                // already consumed the original one.
                var json = JObject.Load(reader);
                var type = typeof(OfferCondition).Assembly.GetType(typeof(OfferCondition).Namespace + "." + json["Type"]);
                var condition = (OfferCondition) ScriptableObject.CreateInstance(type);
                serializer.Populate(json.CreateReader(), condition);
                return condition;
            }

            public override void WriteJson(JsonWriter writer, OfferCondition value, JsonSerializer serializer)
            {
                // The converter only reads; writing a condition through it throws
                // NotSupportedException.
                throw new NotSupportedException();
            }
        }
    }
}
