/*
 * Integration tests for the leaderboard, match history, tournament result, currency, clan, badge
 * and cross-promotion code, run against the simulated PlayFabServer inside the test engine. Most
 * tests call Start, which loads the managers scene, opens the main screen, signs in and records
 * the signed-in PlayFab id in me; server data is then seeded through PlayFabServer helpers before
 * the client asks for it. The client answers arrive only as frames run, so results are awaited
 * with Engine.RunUntil or Engine.Step. Windows are opened through WindowMgr and fetched with
 * Opened, and some tests reach into PlayFabServer's private static fields by reflection to force
 * failing answers.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Historyboard;
using Assets.Scripts.Windows.Leaderboard;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class LeaderboardTests : EngineTest
    {
        /// <summary>
        /// Set by Start to the signed-in player's PlayFab id; tests that skip Start never read it.
        /// </summary>
        private string me;

        public LeaderboardTests()
        {
            // Registers every scene before any test loads one; some tests register their own
            // screen afterwards to replace it.
            Scenes.RegisterAll();
        }

        /// <summary>The managers scene and the main screen, with the player signed in.</summary>
        private void Start()
        {
            SceneManager.LoadSceneAsync(Scenes.Managers);
            // The limits passed to RunUntil bound how long each wait may run before the assertion
            // fails.
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.Instance != null, 20));
            Assert.True(ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            PlayfabManager.Instance.Login();
            // Login is asynchronous: the wait ends only when the main screen is current and
            // PlayfabManager has stopped loading, after which PlayfabId is filled in.
            Assert.True(Engine.RunUntil(() => ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN && !PlayfabManager.Instance.IsLoading, 100));
            me = PlayfabManager.Instance.PlayfabId;
        }

        private static T Opened<T>(WindowID id) where T : BaseWindowController
        {
            // Takes the most recently opened window with that id; the cast throws if its
            // controller is not a T.
            return (T)WindowMgr.OpenedWindows.Last(w => w.WindowId == id).WindowController;
        }

        [Fact]
        public void LeaderboardWindowRanksTheHeldStatisticsAndShowsThePlayersEntry()
        {
            Start();
            // Three players hold MPPoints, while C's score is on another statistic and must not
            // appear on the global board.
            PlayFabServer.SetStatistic("A", "MPPoints", 50);
            PlayFabServer.SetStatistic(me, "MPPoints", 30);
            PlayFabServer.SetStatistic("B", "MPPoints", 10);
            PlayFabServer.SetStatistic("C", "tournament_daily_score", 99);
            // The reset is set two hours ahead, so by the time the timer is read a little under
            // two hours remain and it shows 1h.
            PlayFabServer.SetStatisticNextReset("MPPoints", System.DateTime.UtcNow.AddHours(2));

            Assert.True(GameObject.Find("ButtonLeaderboard").GetComponent<Button>().Click());
            var window = Opened<BaseWindowController>(WindowID.LeaderboardWindow);
            var board = Leaderboards.Instance.Global;
            Assert.True(Engine.RunUntil(() => board.OwnEntry != null, 10));
            // Entries come back ordered by score, highest first: 50, 30, 10.
            Assert.Equal(new[] { "A", me, "B" }, board.Entries.Select(e => e.PlayFabId));
            var rows = window.GetComponentsInChildren<LeaderboardList>().First(l => l.Board == LeaderboardType.Global).GetComponentsInChildren<LeaderboardEntryDisplay>();
            // Displayed positions start at 1.
            Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.PositionNumber.text));
            Assert.Equal(new[] { "A", me, "B" }, rows.Select(r => r.NameText.text));
            var row = rows[1];
            Assert.Equal("30", row.CrownsNumber.text);
            // Two frames let the reset timer write its text.
            Engine.RunFrames(2);
            Assert.StartsWith("1h", window.GetComponentInChildren<LeaderboardNextResetTimer>().TimerDisplay.text);

            // Clicking the player's own row opens PlayerInformation with that row's id in the
            // context under ID.
            Assert.True(row.ClickButton.Click());
            Assert.Equal(me, ((Dictionary<string, string>)Opened<BaseWindowController>(WindowID.PlayerInformation).GetOpenedWindowDetail().Context)["ID"]);

            Leaderboards.Instance.Player.UpdateFromServer();
            // Refreshing the player board stores the player's rank (2) and score (30) on
            // PlayfabManager.
            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance.PlayerPosition == 2, 10));
            Assert.Equal(30, PlayfabManager.Instance.Crowns);
        }

        [Fact]
        public void BoardsWithoutThePlayerOrWithoutAResetShowThemUnranked()
        {
            Start();
            // Only A holds a daily score, so the signed-in player is missing from this board.
            PlayFabServer.SetStatistic("A", "tournament_daily_score", 5);
            var daily = Leaderboards.Instance.GetLeaderboard(LeaderboardType.TournamentDaily);
            daily.UpdateFromServer();
            Assert.True(Engine.RunUntil(() => !daily.IsLoadingOwnPosition && daily.OwnEntry != null, 10));
            Assert.Single(daily.Entries);
            Assert.Equal(me, daily.OwnEntry.PlayFabId);
            // A player absent from the board still gets an own entry, with position -1.
            Assert.Equal(-1, daily.OwnEntry.Position);

            Assert.True(GameObject.Find("ButtonLeaderboard").GetComponent<Button>().Click());
            var window = Opened<BaseWindowController>(WindowID.LeaderboardWindow);
            Assert.True(Engine.RunUntil(() => Leaderboards.Instance.Global.OwnEntry != null, 10));
            var row = window.GetComponentInChildren<LeaderboardEntryDisplay>();
            // Without a score or a reset time the row shows "---" for the rank and 0 crowns, and
            // the timer shows "---".
            Assert.Equal("---", row.PositionNumber.text);
            Assert.Equal("0", row.CrownsNumber.text);
            Assert.Equal("---", window.GetComponentInChildren<LeaderboardNextResetTimer>().TimerDisplay.text);
        }

        [Fact]
        public void BoardsWhoseAnswerFailsAreNoLongerLoading()
        {
            Start();
            // The static Functions table maps cloud script names to their handlers; the real
            // handler is saved so it can be put back after one step.
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
            var functions = (Dictionary<string, System.Func<string, object, object>>)typeof(PlayFabServer).GetField("Functions", hidden).GetValue(null);
            var countries = functions["GetCountries"];
            // A cloud script that fails answers no result.
            functions["GetCountries"] = (player, args) => null;
            Leaderboards.Instance.Country.UpdateFromServer();
            Engine.Step();
            functions["GetCountries"] = countries;
            // A null result must still clear IsLoading on the country board.
            Assert.False(Leaderboards.Instance.Country.IsLoading);

            var daily = Leaderboards.Instance.TournamentDaily;
            daily.UpdateFromServer();
            Engine.Step();
            // One step is not enough for the daily board to finish loading its own position.
            Assert.True(daily.IsLoadingOwnPosition);
            // Signed out: the calls answer errors.
            typeof(PlayFabServer).GetField("CurrentPlayer", hidden).SetValue(null, null);
            Leaderboards.Instance.Global.UpdateFromServer();
            Engine.Step();
            Assert.False(daily.IsLoadingOwnPosition);
            Assert.False(Leaderboards.Instance.Global.IsLoading);
        }

        [Fact]
        public void LeaderboardRowShowsRankChangesCrownsAndTheEntryWithoutProfile()
        {
            // Inspector.Make builds the row, and the callback supplies the up and down displays it
            // needs.
            var row = Inspector.Make<LeaderboardEntryDisplay>("Row", r =>
            {
                r.UpdateUp = Inspector.Make<ValueDisplay>("Up");
                r.UpdateDown = Inspector.Make<ValueDisplay>("Down");
            });
            // CrownsWeekly is off first, so its reactivation shows the tag took effect.
            row.CrownsWeekly.SetActive(false);
            // A rank change of -3 counts as moving up and shows 3 on UpdateUp; the tag ending in
            // TournamentWinnerWeekly shows CrownsWeekly.
            row.Initialize(0, "Ann", -1, "ID", "CZ", Color.red, null, -3, new List<TagModel> { new TagModel { TagValue = "x.TournamentWinnerWeekly" } });
            Assert.Equal("---", row.PositionNumber.text);
            Assert.Equal("---", row.CrownsNumber.text);
            Assert.True(row.UpdateUp.gameObject.activeSelf);
            Assert.Equal("3", row.UpdateUp.AmountText.text);
            Assert.False(row.UpdateDown.gameObject.activeSelf);
            Assert.True(row.CrownsWeekly.activeSelf);

            // A row without a profile (a country) stops opening the player's information: with no
            // window manager here, a remaining listener would throw.
            row.Initialize(new PlayerLeaderboardEntry { DisplayName = "CZ", PlayFabId = "Unknown", Position = 4, StatValue = 7 }, null, null, 2);
            // The entry's Position 4 is shown as 5, and a change of 2 shows on UpdateDown with the
            // up display hidden.
            Assert.Equal("5", row.PositionNumber.text);
            Assert.Equal("CZ", row.NameText.text);
            Assert.False(row.UpdateUp.gameObject.activeSelf);
            Assert.Equal("2", row.UpdateDown.AmountText.text);
            // An entry without the weekly winner tag turns CrownsWeekly back off.
            Assert.False(row.CrownsWeekly.activeSelf);
            Assert.True(row.ClickButton.Click());
        }

        [Fact]
        public void RevengeSpendsItsCoinsAndStartsTheMatchOnTheMainScreen()
        {
            // The real MainScreenController is registered here because the revenge needs it to
            // start the match.
            Engine.RegisterScene(ScreenIDs.MAIN_SCREEN, () => Inspector.Make<MainScreenController>("ScreenController"));
            Engine.RegisterScene(ScreenIDs.LEVEL_SCREEN, () => Inspector.Make<BaseScreenController>("Level"));
            Start();
            // The campaign's current match is in its second season: a revenge costs 1 coin.
            SoccerCampaignsManager.Instance.GetSeasonMatch("Season2", "CampMatch1").TotalStarRequirement.RequiredValue = 0;

            WindowMgr.OpenWindow(WindowID.MatchHistoryWindow);
            var history = Opened<HistoryboardWindowController>(WindowID.MatchHistoryWindow);
            // The history scroller is on while the window is open and is switched off once the
            // revenge starts.
            Assert.True(history.Scroller.enabled);
            var row = Inspector.Make<HistoryboardEntryDisplay>("Row", r =>
            {
                r.Victory = Inspector.Make<ValueDisplay>("Victory");
                r.Defeat = Inspector.Make<ValueDisplay>("Defeat");
            }, history.transform);
            // With a rank change of -3 the revenge button is shown and costs 1 coin.
            row.Initialize("Me", "Them", "1:2", -3, "OPP", "Them", false, 7, "CZ", true);
            Assert.True(row.RevengeButton.gameObject.activeSelf);
            Assert.Equal("1", row.RevengeNumber.text);
            Assert.True(row.RevengeButton.Click());
            // With no coins the click opens the shop and spends nothing; the shop is closed before
            // the next try.
            Assert.Equal(WindowID.ShopWindow, WindowMgr.FocusWindowDetail.WindowId);
            Assert.Equal(0, Currency.Instance.Coins);
            WindowMgr.FocusWindowDetail.WindowController.CloseWindow();

            // Once the coin is added the same click spends it, closes every window and moves to
            // the level screen.
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, 1) });
            Assert.True(row.RevengeButton.Click());
            Assert.Equal(0, Currency.Instance.Coins);
            Assert.Empty(WindowMgr.OpenedWindows);
            Assert.False(history.Scroller.enabled);
            Assert.True(Engine.RunUntil(() => ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 100));
            // The match's opponent is set to the signed-in player's own id, and the revenge click
            // is logged with its cost.
            Assert.Equal(me, MultiplayerData.CurrentOpponent.PlayfabID);
            Assert.Contains(Debug.Lines, l => l.Contains("revenge_click 1"));
        }

        [Fact]
        public void HistoryRowShowsTheSidesAndOpensTheOpponentsTeam()
        {
            // The main screen here has only a BaseScreenController, so no MainScreenController
            // exists.
            Engine.RegisterScene(ScreenIDs.MAIN_SCREEN, () => Inspector.Make<BaseScreenController>("ScreenController"));
            Start();
            MultiplayerData.PlayerCountry = "SK";
            var row = Inspector.Make<HistoryboardEntryDisplay>("Row", r =>
            {
                r.Victory = Inspector.Make<ValueDisplay>("Victory");
                r.Defeat = Inspector.Make<ValueDisplay>("Defeat");
            });
            row.Victory.gameObject.SetActive(false);
            // A positive change of 4 shows the Victory display, hides the revenge button and
            // colours the crowns green.
            row.Initialize("Them", "Me", "2:1", 4, "OPP", "Them", false, 1, "CZ", false);
            Assert.True(row.Victory.gameObject.activeSelf);
            Assert.False(row.RevengeButton.gameObject.activeSelf);
            Assert.Equal(Color.green, row.CrownsNumber.color);

            // With the seventh argument true the revenge button stays hidden and the cost shows 0.
            row.Initialize("Them", "Me", "1:2", 0, "OPP", "Them", true, 1, "CZ", false);
            Assert.False(row.RevengeButton.gameObject.activeSelf);
            Assert.Equal("0", row.RevengeNumber.text);

            // Clicking the row opens the opponent's loadout with the row's country in the context.
            Assert.True(row.ClickButton.Click());
            var opened = WindowMgr.OpenedWindows.Last();
            Assert.Equal(WindowID.OpponentLoadoutWindow, opened.WindowId);
            Assert.Equal("CZ", ((Dictionary<string, string>)opened.Context)["Country"]);

            // On a main screen without its controller the revenge cannot start the match.
            row.Initialize("Them", "Me", "1:2", -1, "OPP", "Them", false, 1, "CZ", false);
            // The click still succeeds but, with no MainScreenController, only logs an error.
            Assert.True(row.RevengeButton.Click());
            Assert.Contains(Debug.Lines, l => l.Contains("MainScreenController not found!"));
        }

        [Fact]
        public void TournamentResultAndBoughtCurrencyWindowsShowTheirAmounts()
        {
            Start();
            var windows = WindowMgr;
            windows.OpenWindow(WindowID.TournamentResultWindow, null, new PlayfabManager.TournamentHistory { type = PlayfabManager.TournamentHistory.TournamentType.weekly, rank = 3, reward = 50 });
            var result = Opened<TournamentResultWindow>(WindowID.TournamentResultWindow);
            // The rank is shown with a leading # and the reward in its value display; Continue
            // closes the window.
            Assert.Equal("#3", result.PositionText.text);
            Assert.Equal("50", result.RewardDisplay.ValueText.text);
            Assert.True(result.ContinueButton.Click());
            Assert.Empty(windows.OpenedWindows);

            // The same controller object is reused on reopening: it shows rank 9 and logs an error
            // for the unknown tournament type.
            windows.OpenWindow(WindowID.TournamentResultWindow, null, new PlayfabManager.TournamentHistory { type = (PlayfabManager.TournamentHistory.TournamentType)7, rank = 9 });
            Assert.Equal("#9", result.PositionText.text);
            Assert.Contains(Debug.Lines, l => l.Contains("Invalid tournament type!"));
            windows.CloseAllWindows();

            windows.OpenWindow(WindowID.BoughtCurrencyWindow, null, new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, 100), new CurrencyAmount(CurrencyID.Shields, 2) });
            var bought = Opened<BoughtCurrencyController>(WindowID.BoughtCurrencyWindow);
            // Only the amounts in the list are written: diamonds, absent here, keep empty text.
            Assert.Equal("100", bought.Coins.text);
            Assert.Equal("2", bought.Shield.text);
            Assert.True(string.IsNullOrEmpty(bought.Diamonds.text));
            Assert.True(bought.Close.Click());
            Assert.Empty(windows.OpenedWindows);
            windows.OpenWindow(WindowID.BoughtCurrencyWindow, null, new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Diamonds, 5) });
            // A list with only diamonds hides the coins group.
            Assert.False(bought.CoinsGO.activeSelf);
        }

        [Fact]
        public void ClanSettingsAndMembersProfilesAreLoaded()
        {
            Start();
            // X gets a statistic, so X has a profile; Ghost has none.
            PlayFabServer.SetStatistic("X", "MPPoints", 5);
            // The shared group's Settings value is the JSON the clan parses for its name, size,
            // flag, privacy, owner and crown limit.
            PlayFabServer.SetSharedGroup("C1", new List<string> { me, "X", "Ghost" }, new Dictionary<string, string>
            {
                { "Settings", "{\"ClanID\":\"C1\",\"ClanName\":\"Lions\",\"ClanMaxMembers\":20,\"ClanFlag\":200000102,\"Private\":true,\"Owner\":\"X\",\"CrownLimit\":100}" }
            });
            var clan = PlayfabManager.Instance.Clan;
            bool loaded = false;
            // The members-loaded signal is the only sign that the profiles have finished loading.
            clan.SignalOnMembersLoaded.AddListener(() => loaded = true);
            Assert.False(clan.IsInClan);

            clan.LoadClan("C1");
            Assert.True(Engine.RunUntil(() => loaded, 30));
            Assert.True(clan.IsInClan);
            Assert.Equal("Lions", clan.ClanName);
            Assert.Equal((20, 200000102, true, "X", 100), (clan.MaxMembers, clan.FlagData, clan.IsPrivate, clan.Owner, clan.CrownLimit));
            Assert.Equal(new[] { me, "X", "Ghost" }, clan.Members);
            // Every id stays in Members, but MembersInfo keeps only members whose profile was
            // found, and Ghost's missing profile is logged.
            Assert.Equal(new[] { me, "X" }, clan.MembersInfo.Select(p => p.PlayerId));
            Assert.Contains(Debug.Lines, l => l.Contains("Profile not found"));

            // Loading a missing group logs an error and leaves the clan's earlier data in place.
            clan.LoadClan("Nowhere");
            Engine.RunFrames(2);
            Assert.Contains(Debug.Lines, l => l.Contains("Shared group not found"));
            Assert.Equal("Lions", clan.ClanName);

            // Each key of the table is a clan id and its value is that clan's JSON.
            var table = ClanSimpleData.ParseJSONClansTable(new JsonObject { { "C1", "{\"ClanName\":\"Lions\",\"ClanFlag\":7}" } });
            Assert.Equal(("C1", "Lions", 7), (table[0].ClanID, table[0].ClanName, table[0].FlagData));
        }

        [Fact]
        public void BadgeHashGivesBackTheSameBadge()
        {
            var data = ScriptableObject.CreateInstance<ClanFlagData>();
            data.Colors = new[] { Color.red, Color.green, Color.white };
            // Some entries are null, so a pattern or symbol index can point at a missing sprite.
            data.Patterns = new[] { null, Resources.Load<Sprite>("Pattern") };
            data.Symbols = new[] { Resources.Load<Sprite>("Symbol"), null };
            var badge = Inspector.Make<BadgeShow>("Badge", b => b.data = data);
            // The asserted hash pins the encoding of these five indexes.
            badge.SetupFlag(2, 1, 0, 0, 2);
            int hash = badge.GetHash();
            Assert.Equal(200000102, hash);

            var copy = Inspector.Make<BadgeShow>("Copy", b => b.data = data);
            // Rebuilding from the hash gives back the same indexes: background Colors[2], pattern
            // Patterns[1] tinted Colors[0], and a visible symbol.
            copy.SetupFlagFromHash(hash);
            Assert.Equal(badge.UsedIndexes, copy.UsedIndexes);
            Assert.Equal(Color.white, copy.Background.color);
            Assert.Same(data.Patterns[1], copy.Pattern.sprite);
            Assert.Equal(Color.red, copy.Pattern.color);
            Assert.True(copy.Symbol.gameObject.activeSelf);

            // Pattern index 0 and symbol index 1 point at null sprites, so both images are hidden,
            // yet the symbol still takes its colour, Colors[1].
            copy.SetupFlag(0, 0, 1, 1, 1);
            Assert.False(copy.Pattern.gameObject.activeSelf);
            Assert.False(copy.Symbol.gameObject.activeSelf);
            Assert.Equal(Color.green, copy.Symbol.color);
        }

        [Fact]
        public void CrossPromoSkipsHiddenGamesAndGamesShownEnough()
        {
            var promo = new CrossPromoManager
            {
                Games = new List<CrossPromoRecord> { new CrossPromoRecord { Name = "A" }, new CrossPromoRecord { Name = "B" }, new CrossPromoRecord { Name = "C" } },
                ShowedGames = new List<string> { "A" }
            };
            // NumOfShowedPromo is static shared state, so these counts outlive this test.
            GlobalData.StatsData.NumOfShowedPromo.Add(new CrossPromoInfo("B", GlobalData.StatsData.MAX_PROMO_SHOW));
            GlobalData.StatsData.NumOfShowedPromo.Add(new CrossPromoInfo("C", 1));
            // A was already shown and B has reached MAX_PROMO_SHOW, so C is the only candidate.
            Assert.Equal("C", promo.GetActualCrossPromo().Name);
            promo.ShowedGames.Add("C");
            // Once C is marked as shown no game is left and the result is null.
            Assert.Null(promo.GetActualCrossPromo());
        }
    }
}
