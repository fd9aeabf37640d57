/*
 * Tests the shop, special offers, piggy bank, switch offers and server offers through the same
 * buttons and windows a player uses, with receipts checked by PlayFabServer. The constructor loads
 * the managers scene, waits for the main screen and for IAPManager to initialize, then signs in
 * and resyncs, so each test begins on the main screen with server balances loaded. A purchase
 * needs two separate go-aheads: StoreStandIn.PayNextPurchase lets the next payment succeed, and
 * PlayFabServer.AcceptNextReceipt lets its receipt validate. Rewards are checked only after both.
 * Find, OpenShopFromMainScreen and Coins are small helpers for locating UI by name and reading the
 * coin balance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Mobile.Purchasing;
using Assets.Scripts.Objects;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows;
using DorlaVia.Purchasing;
using Example;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using CoreGame = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class ShopTests : EngineTest
    {
        /// <summary>The managers and the main screen as the start builds them, the store ready and the player signed in.</summary>
        public ShopTests()
        {
            Scenes.RegisterAll();
            GlobalData.DailyRewardsAutoOpened = true; // the daily rewards window has had its showing of this run
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => CoreGame.Instance != null, 20));
            CoreGame.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            // Purchases need the store initialized, so the wait covers IAPManager.Initialized as
            // well as the main screen.
            Assert.True(Engine.RunUntil(() => CoreGame.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN && IAPManager.Instance.Initialized, 100));
            PlayfabManager.Instance.Login();
            // The test waits for sign-in to finish, then resyncs so that currency balances come
            // from the server.
            Assert.True(Engine.RunUntil(() => !PlayfabManager.Instance.IsLoading, 20));
            PlayfabManager.Instance.ResyncData();
            Engine.RunFrames(2);
        }

        private static T Find<T>(string name) where T : Component
        {
            // First throws if no object of that type has the name, which fails the test at the
            // lookup.
            return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
        }

        private static NewShopWindowController OpenShopFromMainScreen()
        {
            Assert.True(Find<Button>("ShopButton").Click());
            // The shop is taken from the focused window, so the cast assumes the click opened the
            // shop and nothing else took focus.
            return (NewShopWindowController) CoreGame.WindowMgr.FocusWindowDetail.WindowController;
        }

        private static long Coins { get { return Currency.Instance.GetCurrency(CurrencyID.Coins); } }

        [Fact]
        public void ShopOpensFromTheMainScreenOnItsTabAndSwitchesTabs()
        {
            var shop = OpenShopFromMainScreen();
            Assert.Equal(WindowID.ShopWindow, shop.GetOpenedWindowDetail().WindowId);
            // The shop opens on the second of its four tab pages, with the matching tab button on.
            Assert.Equal(new[] { false, true, false, false }, shop.TabPages.Select(p => p.activeSelf));
            Assert.True(shop.TabButtons[1].State);

            // GetDiamonds switches the open shop to the first page. The third tab button then
            // shows only the third page.
            Assert.True(Find<Button>("GetDiamonds").Click());
            Assert.True(shop.TabPages[0].activeSelf);
            Assert.True(shop.TabButtons[2].Button.Click());
            Assert.Equal(new[] { false, false, true, false }, shop.TabPages.Select(p => p.activeSelf));
            Assert.Contains("GameAnalytics: shop_show Offers, Shop", Debug.Lines);
        }

        [Fact]
        public void UnpaidPurchaseFailsAndGrantsNothing()
        {
            OpenShopFromMainScreen();
            var button = Find<CurrencyPurchaseButton>("coins_pack_small");
            Assert.True(button.GetComponent<Button>().Click());
            // The click starts the purchase: its id is recorded and the button is disabled while
            // the purchase runs.
            Assert.Equal("coins_pack_small", IAPManager.Instance.CurrentPurchaseID);
            Assert.False(button.GetComponent<Button>().interactable);

            // Without PayNextPurchase the store declines the payment. Within five frames the id is
            // cleared, the button is enabled again and the failure is logged.
            Engine.RunFrames(5);
            Assert.Null(IAPManager.Instance.CurrentPurchaseID);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.Contains("[APlayfabPurchaseListener] Product 'coins_pack_small' - purchase failed! Reason: PaymentDeclined", Debug.Lines);
            // A resync from the server shows that no coins were granted there either.
            PlayfabManager.Instance.ResyncData();
            Engine.RunFrames(3);
            Assert.Equal(0, Coins);
        }

        [Fact]
        public void PaidPurchaseStaysPendingAndIsRewardedOnlyWhenTheServerValidatesIt()
        {
            OpenShopFromMainScreen();
            var button = Find<CurrencyPurchaseButton>("coins_pack_small");
            string events = "";
            // Both listeners append to one string, which checks the order of the events and the
            // coin balance at the moment payment was reported.
            IAPManager.Instance.OnPurchaseResult.AddListener((p, ok, r) => events += "paid:" + ok + " coins:" + Coins + ";");
            IAPManager.Instance.OnValidationResult.AddListener((p, ok, e) => events += "validated:" + ok + " " + e + ";");

            // First case, paid but not accepted: the payment succeeds, validation fails with
            // InvalidReceipt, and no coins arrive even after a resync.
            StoreStandIn.PayNextPurchase();
            button.GetComponent<Button>().Click();
            Engine.RunFrames(5);
            Assert.Equal("paid:True coins:0;validated:False InvalidReceipt;", events);
            PlayfabManager.Instance.ResyncData();
            Engine.RunFrames(3);
            Assert.Equal(0, Coins);

            events = "";
            StoreStandIn.PayNextPurchase();
            // Second case, paid and accepted: the balance was still 0 when the payment result
            // fired, so the 1000 coins arrive on validation, not on payment.
            PlayFabServer.AcceptNextReceipt();
            button.GetComponent<Button>().Click();
            Engine.RunFrames(5);
            Assert.Equal("paid:True coins:0;validated:True ;", events);
            Assert.Equal(1000, Coins);
            Assert.Equal(1000, button.Reward.Value);
            Assert.Contains("GameAnalytics: real_money_purchase coins_pack_small", Debug.Lines);
        }

        [Fact]
        public void OfferIsPickedByMatchesPlayedAndReturnsThirtySixHoursAfterItWasBought()
        {
            var offers = OfferManager.Instance;
            // Each pass sets the number of multiplayer matches played before asking, so the pick
            // depends only on that count here. A '-' marks no offer.
            string[] picked = new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(n =>
            {
                GlobalData.StatsData.MatchesPlayedMultiplayer = n;
                var pack = offers.GetNewActualOffer();
                return pack != null ? pack.ID : "-";
            }).ToArray();
            Assert.Equal(new[] { "-", "starter_pack", "starter_pack", "special_offer", "starter_pack", "special_offer", "-" }, picked);

            // Both packs bought on their windows, paid and validated.
            foreach (var pack in offers.SpecialOffers)
            {
                // Each pack is bought through its own window with payment and receipt accepted, so
                // both end up in BoughtOffersList.
                var window = (SpecialOfferWindowController) CoreGame.WindowMgr.OpenWindow(WindowID.SpecialOfferWindow, null, pack).WindowController;
                StoreStandIn.PayNextPurchase();
                PlayFabServer.AcceptNextReceipt();
                Assert.True(window.PurchaseButton.Click());
                Engine.RunFrames(5);
            }
            // At 10 matches with both packs bought, no offer is returned.
            GlobalData.StatsData.MatchesPlayedMultiplayer = 10;
            Assert.Equal(new[] { "starter_pack", "special_offer" }, GlobalData.ApplicationData.BoughtOffersList);
            Assert.Null(offers.GetNewActualOffer());

            // The last purchase is backdated 37 hours, past the 36-hour wait, in the same format
            // and invariant culture that is parsed below.
            GlobalData.ApplicationData.LastOfferBoughtDT = DateTime.UtcNow.AddHours(-37).ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // Once the wait has passed, special_offer is offered again, dropped from the bought
            // list, and the purchase time is reset to about now.
            Assert.Equal("special_offer", offers.GetNewActualOffer().ID);
            Assert.Equal(new[] { "starter_pack" }, GlobalData.ApplicationData.BoughtOffersList);
            Assert.True(DateTime.Parse(GlobalData.ApplicationData.LastOfferBoughtDT, CultureInfo.InvariantCulture) > DateTime.UtcNow.AddHours(-1));
        }

        [Fact]
        public void SpecialOfferWindowRunsItsTimerAndClosesOnlyOnAValidatedPurchase()
        {
            // One match played selects starter_pack, shown with its title, a -60% discount and
            // 5000 coins as the first item.
            GlobalData.StatsData.MatchesPlayedMultiplayer = 1;
            var pack = OfferManager.Instance.GetNewActualOffer();
            var window = (SpecialOfferWindowController) CoreGame.WindowMgr.OpenWindow(WindowID.SpecialOfferWindow, null, pack).WindowController;
            Assert.True(OfferManager.Instance.RewardTimerRunning);
            Assert.Equal("Starter pack", window.Title.GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("-60%", window.PercentualDiscount.text);
            Assert.Equal("5000", window.Item1.CurrencyDisplay.ValueText.text);

            // A click without payment leaves the window open and still in focus.
            Assert.True(window.PurchaseButton.Click());
            Engine.RunFrames(5);
            Assert.Same(window, CoreGame.WindowMgr.FocusWindowDetail.WindowController);

            StoreStandIn.PayNextPurchase();
            PlayFabServer.AcceptNextReceipt();
            Assert.True(window.PurchaseButton.Click());
            Engine.RunFrames(5);
            // After a validated purchase no window has focus and the 5000 coins are granted.
            Assert.Null(CoreGame.WindowMgr.FocusWindowDetail);
            Assert.Equal(5000, Coins);

            // The bought pack is no longer sold in the shop while its timer runs.
            Assert.False(OpenShopFromMainScreen().SpecialOfferDisplay.gameObject.activeSelf);
        }

        [Fact]
        public void SpecialOfferBoughtOnTheShopsOffersPageIsRecordedAndNoLongerSold()
        {
            GlobalData.StatsData.MatchesPlayedMultiplayer = 1;
            // The offer window for the current offer is opened and closed before the shop is
            // opened from OffersButton, whose page then shows that pack's +50 diamonds.
            CoreGame.WindowMgr.OpenWindow(WindowID.SpecialOfferWindow, null, OfferManager.Instance.GetNewActualOffer()).WindowController.CloseWindow();
            Assert.True(Find<Button>("OffersButton").Click());
            var shop = (NewShopWindowController) CoreGame.WindowMgr.FocusWindowDetail.WindowController;
            Assert.Equal("+50", shop.SpecialOfferDisplay.DiamondsText.text);

            StoreStandIn.PayNextPurchase();
            PlayFabServer.AcceptNextReceipt();
            Assert.True(shop.SpecialOfferPurchaseButton.GetComponent<Button>().Click());
            Engine.RunFrames(5);
            // Buying from the shop page records the pack and its time just as the window does, and
            // hides the offer display.
            Assert.Equal(new[] { "starter_pack" }, GlobalData.ApplicationData.BoughtOffersList);
            Assert.NotEmpty(GlobalData.ApplicationData.LastOfferBoughtDT);
            Assert.False(shop.SpecialOfferDisplay.gameObject.activeSelf);
        }

        [Fact]
        public void SpentCoinsAreSkimmedIntoThePiggyBankUpToItsCap()
        {
            var piggy = PiggyBankManager.Instance;
            var full = 0;
            piggy.SignalOnPiggyBankFull.AddListener(f => full++);
            OpenShopFromMainScreen();
            // Adding coins leaves the piggy bank at 0; only spending feeds it.
            Currency.Instance.AddCurrencyLocal(new CurrencyAmount(CurrencyID.Coins, 100000));
            Assert.Equal(0, piggy.Balance);

            // Spending 500 takes the balance from 0 to 1000, and spending 5000 then adds 2000,
            // reaching 3000.
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 500);
            Assert.Equal(1000, piggy.Balance);
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 5000);
            Assert.Equal(3000, piggy.Balance);
            // The piggy bank button sits under the shop's Foreground and reports the shop window
            // as its parent.
            var button = UnityEngine.Object.FindObjectOfType<PiggyBankButton>();
            Assert.Equal("Foreground", button.transform.parent.name);
            Assert.Equal(WindowID.ShopWindow, button.ParentWindow.WindowId);

            // Nine more spends of 5000 at 2000 each would take 3000 to 21000, but the balance
            // stops at the cap of 20000.
            for (int i = 0; i < 9; i++)
                Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 5000);
            Assert.Equal(20000, piggy.Balance);
            Assert.True(piggy.IsFull);
            // The full signal fires once when the cap is reached, and not again when coins are
            // added later.
            Assert.Equal(1, full);
            Currency.Instance.AddCurrencyLocal(new CurrencyAmount(CurrencyID.Coins, 5000));
            Assert.Equal(1, full);
            Assert.Equal("20000/20000", button.BalanceText.text);
        }

        [Fact]
        public void PiggyBankIsClaimedOnlyAfterItsPurchaseIsValidated()
        {
            OpenShopFromMainScreen();
            Currency.Instance.AddCurrencyLocal(new CurrencyAmount(CurrencyID.Coins, 5000));
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 2500);
            var button = UnityEngine.Object.FindObjectOfType<PiggyBankButton>();
            // After 2500 coins are spent, FeedWithVideo brings the balance to 2100.
            PiggyBankManager.Instance.FeedWithVideo();
            Assert.Equal(2100, PiggyBankManager.Instance.Balance);

            // Paid but not validated: the balance stays at 2100 and a warning says nothing was
            // claimed.
            StoreStandIn.PayNextPurchase();
            Assert.True(button.Button.Click());
            Engine.RunFrames(5);
            Assert.Equal(2100, PiggyBankManager.Instance.Balance);
            Assert.Contains("Warning: PiggyBankClaimer: purchase of 'piggy_bank' not validated (InvalidReceipt), nothing claimed", Debug.Lines);

            // Once validated, Coins reads 2100 and the bank balance is back at 1000.
            StoreStandIn.PayNextPurchase();
            PlayFabServer.AcceptNextReceipt();
            Assert.True(button.Button.Click());
            Engine.RunFrames(8);
            Assert.Equal(1000, PiggyBankManager.Instance.Balance);
            Assert.Equal(2100, Coins);
        }

        [Fact]
        public void SwitchesAreBoughtForGemsOrAVideoAndRefusedWithoutGems()
        {
            // result stays null until the window hands back a result through its callback.
            object result = null;
            var info = new SwitchOfferWindowController.SwitchOfferInfo();
            var detail = CoreGame.WindowMgr.OpenWindow(WindowID.SwitchOfferWindow, null, info, (d, r) => result = r);
            var window = (SwitchOfferWindowController) detail.WindowController;
            // A switch costs 10, shown on both the buy button and the price display.
            Assert.Equal("10", window.BuyButtonDisplay.ValueText.text);
            Assert.Equal("10", window.GetComponentInChildren<PriceDisplay>().PriceDisplayText.text);

            // Without gems, the buy click opens the shop on its first page instead, and closing
            // the shop returns no result.
            Assert.True(window.BuyButton.Click());
            Assert.Equal(WindowID.ShopWindow, CoreGame.WindowMgr.FocusWindowDetail.WindowId);
            Assert.True(((NewShopWindowController) CoreGame.WindowMgr.FocusWindowDetail.WindowController).TabPages[0].activeSelf);
            CoreGame.WindowMgr.FocusWindowDetail.WindowController.CloseWindow();
            Assert.Null(result);

            // With 15 diamonds the buy spends 10, leaving 5, and the result reports 5 switches
            // bought.
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Diamonds, 15) });
            Assert.True(window.BuyButton.Click());
            Assert.Equal(5, ((SwitchOfferWindowController.SwitchOfferInfo) result).BoughtSwitches);
            Assert.Equal(5, Currency.Instance.GetCurrency(CurrencyID.Diamonds));

            // The same window controller serves each of these openings, so window still refers to
            // the window now shown. With UsedVideoSwitches 2 the click-here hint is hidden.
            CoreGame.WindowMgr.OpenWindow(WindowID.SwitchOfferWindow, null, new SwitchOfferWindowController.SwitchOfferInfo { UsedVideoSwitches = 2 });
            Assert.False(window.ClickHereHint.activeSelf);
            Assert.True(window.CloseButton.Click());
            CoreGame.WindowMgr.OpenWindow(WindowID.SwitchOfferWindow, null, info, (d, r) => result = r);
            Assert.True(window.ClickHereHint.activeSelf);
            // Reopened with the earlier info, the hint shows. The video then gives 3 switches and
            // counts one video use.
            Assert.True(window.VideoButton.Click());
            var video = (SwitchOfferWindowController.SwitchOfferInfo) result;
            Assert.Equal(3, video.BoughtSwitches);
            Assert.Equal(1, video.UsedVideoSwitches);
            Assert.Contains("Firebase: screen_view SwitchOfferWindow, Gameplay", Debug.Lines);
        }

        [Fact]
        public void PurchaseGuardsAndRestoreOnlyOnApplePlatforms()
        {
            // Only one purchase runs at a time, so the second InitiatePurchase is refused while
            // coins_pack_big is in progress.
            Assert.True(IAPManager.Instance.InitiatePurchase("coins_pack_big"));
            Assert.False(IAPManager.Instance.InitiatePurchase("coins_pack_small"));
            Assert.Equal("coins_pack_big", IAPManager.Instance.CurrentPurchaseID);
            Engine.RunFrames(3);

            OpenShopFromMainScreen();
            Assert.True(Find<Button>("RestorePurchases").Click());
            // RestorePurchases can be clicked, yet RestoringTransactions stays false on the
            // platform the tests run as.
            Assert.False(IAPManager.Instance.RestoringTransactions);

            var reward = ScriptableObject.CreateInstance<PlayfabAutoInstantChestReward>();
            var product = IAPManager.Instance.GetProduct("coins_pack_big");
            // Three energy are added to the bundle's contents. An OnValidated reward then ignores
            // an unvalidated purchase, while an OnUnvalidated reward grants the contents at once.
            Currency.Instance.GetBundleInfo("coins_pack_big").ContentCurrencies.Add(new CurrencyAmount(CurrencyID.Energy, 3));
            reward.ApplyRewardTime = RewardingMethod.OnValidated;
            Assert.False(reward.OnPurchaseCompleteUnvalidated(product));
            reward.ApplyRewardTime = RewardingMethod.OnUnvalidated;
            Assert.True(reward.OnPurchaseCompleteUnvalidated(product));
            Assert.Equal(3, Currency.Instance.GetCurrency(CurrencyID.Energy));
        }

        [Fact]
        public void ServerOffersRunOnTwoTimersAndLeaveWhenTheirTimerExpires()
        {
            var offers = ServerSpecialOfferManager.Instance;
            Assert.Equal(new[] { "income_x2" }, offers.AvailableOffers.Select(o => o.ID));
            foreach (var id in new[] { "b", "c" })
                offers.AvailableOffers.Add(new ServerSpecialOfferManager.ServerSpecialOffer(id, "IncomeMultiplier", null, 3600, new JsonObject { { "From", 100L }, { "To", 50L } }, 48, 2, 50));
            // With three offers, starting the timers logs that the timers are all set or not
            // assigned.
            offers.StartSpecialOfferTimers();
            Assert.Contains("Error: ServerOfferTimers are all set or not assigned", Debug.Lines);

            // Expiring the first timer drops its offer, leaving b and c, and a running timer now
            // carries b as its parameter.
            Assets.Scripts.Timers.PSLTimerManager.ServerSpecialOfferTimersRef.Timer1.ExpireTimer();
            Assert.Equal(new[] { "b", "c" }, offers.AvailableOffers.Select(o => o.ID));
            Assert.Equal("b", Assets.Scripts.Timers.PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID("b").TimerParam);
        }
    }
}
