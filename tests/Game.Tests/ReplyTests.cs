/*
 * Checks how the client applies the server's answers: the free chest, a daily reward kept on the
 * server, failing or missing answers handed straight to PlayFabResultChecker handlers, and league
 * or tournament match results. ServerBalance reads the server's inventory so a currency can be
 * compared with the local Currency. ReplyTests begins at the main screen through MainScreenTest.
 * MatchReplyTests loads the managers, plays on the Level screen, and waits for each asynchronous
 * answer with a limit.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Xunit;
using static Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>The server's answers, each handed to the PlayFabResultChecker handler named for its cloud script.</summary>
    public class ReplyTests : MainScreenTest
    {
        private static int ServerBalance(string code)
        {
            GetUserInventoryResult inventory = null;
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), r => inventory = r, null);
            // The inventory arrives in a callback, so it is polled for up to the limit instead of
            // being read right away.
            Assert.True(Engine.RunUntil(() => inventory != null, 5));
            int balance;
            // TryGetValue leaves balance at 0 when the server holds no currency with that code.
            inventory.VirtualCurrency.TryGetValue(code, out balance);
            return balance;
        }

        [Fact]
        public void FreeChestComesFromTheServerWithItsCoinsToClaim()
        {
            StartMain();
            var free = Find<FreeChestTimer>();
            Assert.True(free.OpenButton.Click());
            // The loading chest shows from the click until the server's answer opens the claim
            // window.
            Assert.True(free.LoadingChestObj.activeSelf);

            Assert.True(Engine.RunUntil(() => Focus != null, 5));
            Assert.False(free.LoadingChestObj.activeSelf);
            Assert.True(((ClaimBriefcaseWindowController)Focus.WindowController).ClaimButton.Click());
            // The claimed 30 coins must match both locally and on the server, so the claim is not
            // just a local change.
            Assert.Equal(30, Currency.Instance.Coins);
            Assert.Equal(30, ServerBalance("CO"));
        }

        [Fact]
        public void DailyRewardClaimedIsKeptByTheServerForTheNextDevice()
        {
            StartMain(false);
            Assert.True(Engine.RunUntil(() => Focus != null, 5));
            Assert.True(((DailyRewardsController)Focus.WindowController).CloseButton.Click());
            // Closing the daily rewards window claims the day's 20 coins.
            Assert.Equal(20, Currency.Instance.Coins);
            Engine.RunFrames(2);

            // Deleting the local data and starting a new run acts as a fresh install, so only the
            // server still knows about the claim.
            Directory.Delete(DataPath, true);
            Directory.CreateDirectory(DataPath);
            NewRun();
            Scenes.RegisterAll();
            StartMain(false);
            // The index starts at 0 from the empty local data and becomes 1 only when the server's
            // copy arrives.
            Assert.Equal(0, GlobalData.ApplicationData.DailyRewardIndex);
            Assert.True(Engine.RunUntil(() => GlobalData.ApplicationData.DailyRewardIndex == 1, 5));
            Engine.RunFrames(2);
            Assert.Null(Focus);
            // A reward already claimed on the server is not offered again, and the timer to the
            // next day is running.
            Assert.False(DailyRewardsMgr.Claimable);
            Assert.Equal(TimerController.TimerState.Running, DailyRewardsMgr.DailyTimer.State);
        }

        [Fact]
        public void FailedOrMissingAnswersAreLoggedAndResynced()
        {
            StartMain();
            var checker = Find<PlayFabResultChecker>();
            bool freeLoaded = false;
            PlayfabManager.Instance.OnFreeChestLoaded.AddListener(() => freeLoaded = true);
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, 40) });
            // The local coins are forced to 500 while the server holds 40, so any resync shows up
            // as the balance going back to 40.
            Currency.Instance.SetCurrencyLocal(CurrencyID.Coins, 500);
            checker.AddChestToPlayer(new JsonObject { { "Fail", "NoSlot" } });
            // A failed chest answer still fires the free-chest-loaded event, so listeners are not
            // left waiting.
            Assert.True(freeLoaded);
            Assert.Contains(Debug.Lines, l => l.StartsWith("Error: AddChestToPlayer return fail: NoSlot"));
            Assert.True(Engine.RunUntil(() => Currency.Instance.Coins == 40, 5));

            // A missing answer is logged as a NullReferenceException and leaves no match result.
            checker.TmpMatchResult(null);
            Assert.Contains(Debug.Lines, l => l.Contains("NullReferenceException"));
            Assert.Null(PlayfabManager.Instance.LastMatchResults);

            Currency.Instance.SetCurrencyLocal(CurrencyID.Coins, 500);
            // An empty answer to the piggy bank claim resyncs the coins just as the failed chest
            // answer did.
            checker.ClaimPiggyBank(new JsonObject());
            Assert.True(Engine.RunUntil(() => Currency.Instance.Coins == 40, 5));

            int memberAdded = 0;
            PlayfabManager.Instance.OnMemberAddToClan.AddListener(code => memberAdded = code);
            checker.AddMemberToClan(new JsonObject { { "Fail", "ClanFull" } });
            // A failed clan join is reported to listeners as -1.
            Assert.Equal(-1, memberAdded);
        }
    }

    /// <summary>The answers to a league match played on the Level screen.</summary>
    public class MatchReplyTests : EndTest
    {
        public MatchReplyTests()
        {
            LoadManagers();
        }

        [Fact]
        public void MatchResultSetsCrownsAndResultsAndAsksForTheNextOpponent()
        {
            // The player starts with 120 crowns so the change from one win can be seen.
            PlayFabServer.SetStatistic(PlayfabManager.Instance.PlayfabId, "MPPoints", 120);
            OpenLevel(League());
            // No next opponent is known until the match result has been answered.
            Assert.Null(MultiplayerData.NextOpponent);
            Match.TeamEliminated(Match.player2);

            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance.LastMatchResults != null, 300));
            var results = PlayfabManager.Instance.LastMatchResults;
            Assert.True(results.Won);
            // The win adds 100 to the original 120, giving the 220 crowns below; the opponent's
            // original points are 0.
            Assert.Equal(new[] { 120, 0, 100, 100 }, new[] { results.OrigOwnPts, results.OrigOppPts, results.PtsDiff, results.WinnerP });
            Assert.Equal(220, PlayfabManager.Instance.Crowns);
            Assert.True(Engine.RunUntil(() => MultiplayerData.NextOpponent != null, 5));
            // The next opponent is asked for at the player's new crown count of 220.
            Assert.Equal(220, MultiplayerData.NextOpponent.Crowns);
            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance.PlayerPosition == 1, 5));
        }

        [Fact]
        public void TournamentResultGivesTheTitlesTokensAndAsksForATournamentOpponent()
        {
            var settings = League();
            settings.IsTournament = true;
            OpenLevel(settings);
            Match.Surrender();

            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance.LastMatchResults != null, 300));
            var results = PlayfabManager.Instance.LastMatchResults;
            Assert.False(results.Won);
            // A tournament result reports -1 for the original and changed league points, so league
            // crowns are left alone.
            Assert.Equal(new[] { -1, -1, -1 }, new[] { results.OrigOwnPts, results.OrigOppPts, results.PtsDiff });
            Assert.True(Engine.RunUntil(() => MultiplayerData.NextOpponent != null, 5));
        }

        [Fact]
        public void ChestWonInAMatchReachesItsSlot()
        {
            // Two wins are recorded beforehand, so the match below brings the player to a third
            // win.
            GlobalData.StatsData.MatchesWonMultiplayer = 2;
            OpenLevel(League());
            Match.TeamEliminated(Match.player2);
            WaitForWindow(WindowID.AfterLevelWindow);

            // The chest's slot is filled asynchronously after the after-level window appears, so
            // it is polled with a limit.
            Assert.True(Engine.RunUntil(() => GlobalData.TruhlyData.GetTruhla(1).ChestID == ChestID.Tutorial, 10));
            Assert.True(GlobalData.TruhlyData.GetTruhla(1).NewFlag);
            Assert.Equal(ChestID.Tutorial, ChestManager.Instance.GetSlotReward(ChestSlotID.Slot1).ChestId);
        }
    }
}
