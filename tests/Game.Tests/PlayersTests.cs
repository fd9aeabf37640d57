/*
 * Checks main-screen features that depend on the store and the server: the piggy bank, the
 * server's special offer, subscriptions, the leaderboards, the clan and the match history.
 * StartMain loads the Managers scene, waits for sign-in, then moves to the main screen and waits
 * for IAPManager to be ready. OtherPlayer creates extra accounts on PlayFabServer, each with a
 * country and an MPPoints score, before StartMain runs, so the boards and clan include them. Tap
 * clicks a button by name and returns whichever window has focus ten frames later. HistoryTests
 * instead plays two league matches on the Level screen and then opens the history window.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Objects;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Historyboard;
using Assets.Scripts.Windows.Leaderboard;
using DorlaVia.Purchasing;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using CoreGame = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>
    /// Issue 24 on the main screen as the start builds it: the piggy bank's button after a claim, the
    /// server's offers, subscriptions, the boards with several players, and the player's clan.
    /// </summary>
    public class PlayersTests : EngineTest
    {
        public PlayersTests()
        {
            Scenes.RegisterAll();
            // This is set in the constructor, so it holds before every test's StartMain builds the
            // main screen.
            GlobalData.DailyRewardsAutoOpened = true;
        }

        /// <summary>The managers and the main screen, the store ready and the player signed in.</summary>
        private static string StartMain()
        {
            SceneManager.LoadSceneAsync(Scenes.Managers);
            // Waits only for the Managers scene's Game instance and for PlayfabManager to finish
            // loading; the main screen is requested after that.
            Assert.True(Engine.RunUntil(() => CoreGame.Instance != null && !PlayfabManager.Instance.IsLoading, 30));
            CoreGame.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            Assert.True(Engine.RunUntil(() => CoreGame.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN && IAPManager.Instance.Initialized, 100));
            // Two more frames let the main screen finish building before the returned id is used.
            Engine.RunFrames(2);
            return PlayfabManager.Instance.PlayfabId;
        }

        /// <summary>Another player signs in to the server from the country.</summary>
        private static string OtherPlayer(string customId, CountryCode country, int crowns)
        {
            string id = null;
            // The country applies only to this login, so the new account is recorded as coming
            // from it.
            PlayFabServer.Location = country;
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true }, r => id = r.PlayFabId, null);
            Assert.True(Engine.RunUntil(() => id != null, 5));
            // Put back to US so that later logins, the local player's included, are recorded from
            // the US; the clan test relies on this.
            PlayFabServer.Location = CountryCode.US;
            // MPPoints is the crowns score that both leaderboards read.
            PlayFabServer.SetStatistic(id, "MPPoints", crowns);
            return id;
        }

        private static WindowDetail Tap(string button)
        {
            // First throws if no active Button has the name; the ten frames let a window opened by
            // the click take focus before it is read.
            Assert.True(UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == button).Click());
            Engine.RunFrames(10);
            return CoreGame.WindowMgr.FocusWindowDetail;
        }

        [Fact]
        public void PiggyBankButtonShowsTheBalanceAfterAClaim()
        {
            StartMain();
            Tap("ShopButton");
            Currency.Instance.AddCurrencyLocal(new CurrencyAmount(CurrencyID.Coins, 100000));
            int full = 0;
            PiggyBankManager.Instance.SignalOnPiggyBankFull.AddListener(f => full++);
            // Twelve spends of 5000 take 60000 coins, far past the bank's limit, so the balance
            // stops at 20000 and the full signal fires once, not on every later spend.
            for (int i = 0; i < 12; i++)
                Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, 5000);
            var button = UnityEngine.Object.FindObjectOfType<PiggyBankButton>();
            Assert.Equal("20000/20000", button.BalanceText.text);
            Assert.Equal(1, full);

            // The store pays the next purchase and the server accepts its receipt, so the button's
            // click completes the claim instead of failing.
            StoreStandIn.PayNextPurchase();
            PlayFabServer.AcceptNextReceipt();
            Assert.True(button.Button.Click());
            Engine.RunFrames(8);
            // After the claim the balance starts again at 1000 rather than 0.
            Assert.Equal("1000/20000", button.BalanceText.text);

            // A tier that the definitions lack keeps the balance.
            PiggyBankManager.Instance.TierIDs.Add("piggy_tier_2");
            // Moving to a tier that has no definition leaves the 1000 balance unchanged.
            PiggyBankManager.Instance.CurrentTier = 1;
            Assert.Equal(1000, PiggyBankManager.Instance.Balance);
        }

        [Fact]
        public void ServerOfferShowsWithItsRunningTimerAndIsBoughtForDiamonds()
        {
            StartMain();
            var window = (ServerSpecialOfferWindowController)Tap("ServerOfferButton").WindowController;
            Assert.Equal("x2", window.OfferDisplay.MultiplierVal.text);
            Assert.Equal("10", window.OfferDisplay.Price.ValueText.text);
            // Either reading is accepted because some seconds pass between the server starting the
            // offer and the window reading its timer.
            Assert.Matches("^(2d 0h|1d 23h)", window.TimeText.text); // the offer's 48 hours, less the time since the server started it

            // With 15 diamonds and a price of 10, a successful buy leaves the 5 asserted below.
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Diamonds, 15) });
            Assert.True(window.BuyButton.Click());
            // The x2 multiplier and the empty offer list arrive asynchronously, so each is waited
            // for.
            Assert.True(Engine.RunUntil(() => GlobalData.ApplicationData.CoinsMultiplier == 2, 10));
            Assert.True(Engine.RunUntil(() => ServerSpecialOfferManager.Instance.AvailableOffers.Count == 0, 10));
            Assert.Equal(5, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Contains(Debug.Lines, l => l.Contains("income_x2"));
        }

        [Fact]
        public void SubscriptionAnswersAreApplied()
        {
            StartMain();
            var manager = SubscriptionsManager.Instance;
            var checker = UnityEngine.Object.FindObjectOfType<PlayFabResultChecker>();
            // Without title data both the 7-day and the 30-day subscriptions are offered.
            Assert.Equal(new[] { 7, 30 }, manager.Subscriptions.Select(s => s.NumOfDays));
            // Sending title data through the handler by name narrows the subscriptions to the one
            // whose length matches SubsNumOfDays.
            checker.SendMessage("GetTitleDataAB", new JsonObject { { "SubsNumOfDays", 30L } });
            Assert.Equal(new[] { "subscription_month" }, manager.Subscriptions.Select(s => s.ID));

            // Each pass sends an expiry 3600 × version seconds from now and then the incremented
            // version. The first pass sends 3600 and version 2, so the expiry must lie 3595 to
            // 3600 seconds ahead, since time passes after it is set.
            uint version = 1;
            foreach (var function in new[] { "SubscribeForSubscriptions", "ClaimSubscription", "CancelSubscription", "RenewSubscription" })
            {
                // The expiry product is evaluated before ++version in the initializer, which is
                // why the range below uses version - 1.
                checker.SendMessage(function, new JsonObject { { "userSubs", new JsonObject { { "subscription_month", 3600L * version } } }, { "version", (long)++version } });
                Assert.Equal(version, manager.DataVersion);
                Assert.InRange((manager.Subscribed["subscription_month"] - System.DateTime.UtcNow).TotalSeconds, 3600 * (version - 1) - 5, 3600 * (version - 1));
            }
            // All four handler names must be handled without an exception being logged.
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("Exception"));
        }

        [Fact]
        public void LeaderboardWindowListsEveryPlayerAndTheCountryBoardSumsTheirCrowns()
        {
            // Created before StartMain so the boards already hold them when the local player signs
            // in.
            OtherPlayer("Brazilian", CountryCode.BR, 40);
            OtherPlayer("Swede", CountryCode.SE, 10);
            OtherPlayer("Swede2", CountryCode.SE, 20);
            var me = StartMain();
            // With 35 the local player ranks between the Brazilian's 40 and the Swedes' 20 and 10.
            PlayFabServer.SetStatistic(me, "MPPoints", 35);

            var window = Tap("ButtonLeaderboard").WindowController;
            // The country and global boards load separately, so the test waits for both before
            // reading rows.
            Assert.True(Engine.RunUntil(() => Leaderboards.Instance.Country.Entries != null && Leaderboards.Instance.Global.Entries != null, 10));
            Engine.RunFrames(2);
            // Lists are keyed by their Board, so each board's rows are read no matter where they
            // sit in the window.
            var lists = window.GetComponentsInChildren<LeaderboardList>().ToDictionary(l => l.Board, l => l.GetComponentsInChildren<LeaderboardEntryDisplay>());
            Assert.Equal(new[] { "40", "35", "20", "10" }, lists[LeaderboardType.Global].Select(r => r.CrownsNumber.text));
            // The country board sums its players' crowns, so Sweden's 10 + 20 gives 30 and comes
            // after US 35.
            Assert.Equal(new[] { "BR 40", "US 35", "SE 30" }, lists[LeaderboardType.Country].Select(r => r.NameText.text + " " + r.CrownsNumber.text));
        }

        [Fact]
        public void ClanHeldForThePlayerIsLoadedAtSignInAndShown()
        {
            var other = OtherPlayer("Brazilian", CountryCode.BR, 40);
            var me = StartMain();
            // Before any clan exists for the player, the clan panel stays hidden.
            Assert.False(UnityEngine.Object.FindObjectOfType<ClanDisplay>().Panel.activeSelf);
            // The shared group lists the local player first, which sets the member order checked
            // below.
            PlayFabServer.SetSharedGroup("C1", new List<string> { me, other }, new Dictionary<string, string>
            {
                { "Settings", "{\"ClanID\":\"C1\",\"ClanName\":\"Lions\",\"ClanMaxMembers\":20,\"ClanFlag\":200000102,\"Private\":false,\"Owner\":\"" + other + "\",\"CrownLimit\":0}" }
            });

            // Signing in again is what loads the clan held for the player, with no other step.
            PlayfabManager.Instance.Login();
            var clan = UnityEngine.Object.FindObjectOfType<ClanDisplay>();
            // Waits until the other member's name appears, since members are filled in after the
            // panel is shown.
            Assert.True(Engine.RunUntil(() => clan.Panel.activeSelf && clan.MemberNames.text.Contains(other), 30));
            Assert.Equal("Lions", clan.ClanName.text);
            Assert.Equal(200000102, clan.Badge.GetHash());
            Assert.Equal(me + "\n" + other, clan.MemberNames.text);
            Assert.Equal(2, clan.GetComponentsInChildren<FlagDisplayMember>().Count(f => f.FlagImage.sprite != null));
            // US comes from the reset made after each OtherPlayer login, and BR from the
            // Brazilian's account.
            Assert.Equal(new[] { CountryCode.US, CountryCode.BR }, PlayfabManager.Instance.Clan.MembersInfo.Select(p => p.Locations[0].CountryCode.Value));
        }
    }

    /// <summary>The match history of the league matches played on the Level screen.</summary>
    public class HistoryTests : EndTest
    {
        [Fact]
        public void HistoryListsTheServersLeagueMatchesNewestFirstWithTheirRevenge()
        {
            LoadManagers();
            for (int match = 1; match <= 2; match++)
            {
                // Cleared before each match so the wait below sees that match's result, not the
                // one before.
                PlayfabManager.Instance.LastMatchResults = null;
                OpenLevel(League());
                Match.Surrender();
                Assert.True(Engine.RunUntil(() => PlayfabManager.Instance.LastMatchResults != null, 300));
            }
            CoreGame.WindowMgr.CloseAllWindows();
            CoreGame.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            Assert.True(Engine.RunUntil(() => CoreGame.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 300));
            // Sixty frames let the main screen settle before the history window is opened over it.
            Engine.RunFrames(60);

            var window = CoreGame.WindowMgr.OpenWindow(WindowID.MatchHistoryWindow).WindowController;
            Assert.True(Engine.RunUntil(() => window.GetComponentsInChildren<HistoryboardEntryDisplay>().Length == 2, 10));
            // Index 1 is the older match, because the list is newest first.
            var older = window.GetComponentsInChildren<HistoryboardEntryDisplay>()[1];
            Assert.True(older.Defeat.gameObject.activeSelf);
            Assert.True(older.RevengeButton.Click());
            Assert.True(Engine.RunUntil(() => CoreGame.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 300));

            window = CoreGame.WindowMgr.OpenWindow(WindowID.MatchHistoryWindow).WindowController;
            Engine.RunFrames(3);
            // The revenge match has not finished yet, so the list still holds the same two
            // matches; the revenged older one has lost its button while the newer one keeps it.
            Assert.Equal(new[] { true, false }, window.GetComponentsInChildren<HistoryboardEntryDisplay>().Select(r => r.RevengeButton.gameObject.activeSelf));
        }
    }
}
