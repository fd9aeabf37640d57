/*
 * Tests chests on the main screen: slot chests with unlock timers, speedups paid with gems or a
 * video, the free chest tied to the offers' period, the skull chest filled by skulls, and the
 * string forms of chest and slot IDs. MainScreenTest, the shared base class, registers the scenes,
 * loads the managers and the main screen, and wraps the PlayFab client calls that tests use to
 * read stored data or to call a cloud script directly. Each of those calls waits a few frames for
 * its answer. Chests reach the slots the way the game gets them, by asking the server through the
 * PlayFab manager and applying its answer over the next frames. Timers are made to expire by
 * moving their expiry ticks into the past.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using DorlaVia.Utils;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The start's managers and main screen, with the server's answers read as their handlers read them.</summary>
    public abstract class MainScreenTest : EngineTest
    {
        protected MainScreenTest()
        {
            Scenes.RegisterAll();
        }

        /// <summary>
        /// The managers (whose GameInitialization signs in), then the main screen; the daily rewards
        /// window that opens by itself once a run is taken as shown already, unless asked for.
        /// </summary>
        protected static void StartMain(bool dailyRewardsShown = true)
        {
            // This is set before the managers load, so the daily rewards window that opens by
            // itself is either skipped or shown.
            GlobalData.DailyRewardsAutoOpened = dailyRewardsShown;
            SceneManager.LoadSceneAsync(Scenes.Managers);
            // The wait lasts until sign-in has finished loading, so the player's stored data is in
            // place before the main screen opens.
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.Instance != null && !PlayfabManager.Instance.IsLoading, 20));
            Assert.True(Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 100));
        }

        protected static T Find<T>(Func<T, bool> which = null) where T : Object
        {
            // Single throws unless exactly one object matches, so a test fails at once on none or
            // on duplicates; with no filter, every object of the type matches.
            return Object.FindObjectsOfType<T>().Single(which ?? (o => true));
        }

        protected static WindowDetail Focus
        {
            // The window manager's focused window, or null when no window is focused.
            get { return Assets.Scripts.Core.Game.WindowMgr.FocusWindowDetail; }
        }

        /// <summary>The timer's time is up now (as if it had started long enough ago), seen on the next frame.</summary>
        protected static void TimeUp(string timerID)
        {
            // Setting ExpireTicks one tick before now makes the timer expired, and the step lets
            // the timer manager notice it.
            Singleton<TimerManager>.Instance.tm.GetTimerInfo(timerID).ExpireTicks = DateTime.UtcNow.Ticks - 1;
            Engine.Step();
        }

        protected static JsonObject Answer(string function, Dictionary<string, object> args)
        {
            object answer = null;
            // Calls a cloud script directly and waits up to five frames for its result, cast to
            // JsonObject, so a test can see how the server answers a request on its own.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = function, FunctionParameter = args }, r => answer = r.FunctionResult, null);
            Assert.True(Engine.RunUntil(() => answer != null, 5));
            return (JsonObject)answer;
        }

        protected static string ServerData(string key)
        {
            GetUserDataResult result = null;
            // Reads all user data and returns the value stored under the key, or null when the key
            // is absent.
            PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => result = r, null);
            Assert.True(Engine.RunUntil(() => result != null, 5));
            UserDataRecord record;
            return result.Data.TryGetValue(key, out record) ? record.Value : null;
        }
    }

    public class ChestTests : MainScreenTest
    {
        private static LinkedChestTimer Slot(int index)
        {
            // Finds the one slot view whose SlotIndex matches; tests pair Slot(1) with
            // ChestSlotID.Slot1.
            return Find<LinkedChestTimer>(s => s.SlotIndex == index);
        }

        /// <summary>The game asks the server for the chest in the slot, and its answer fills the slots.</summary>
        private static void ChestFromServer(ChestSlotID slot, ChestID chest)
        {
            PlayfabManager.Instance.AddChestToPlayer(slot, chest, false);
            // Two frames let the server's answer reach ChestManager and the slot views.
            Engine.RunFrames(2);
        }

        [Fact]
        public void SlotChestUnlocksWhenItsTimeIsUpAndIsClaimed()
        {
            StartMain();
            var slot = Slot(1);
            ChestFromServer(ChestSlotID.Slot1, ChestID.Tutorial);
            // A new chest shows its open button and one hour to unlock, and its stored entry
            // carries the new flag.
            Assert.True(slot.OpenButton.gameObject.activeSelf);
            Assert.Equal("1h 0m", slot.TimerText.text);
            Assert.True(GlobalData.TruhlyData.GetTruhla(1).NewFlag);

            // Open brings up the speedup window, and its unlock button starts the slot's timer.
            // While that timer runs, the slot offers skip but not claim, and slot 2 shows no open
            // button.
            Assert.True(slot.OpenButton.Click());
            var speedup = (ChestSlotSpeedupWindowController)Focus.WindowController;
            Assert.True(speedup.UnlockButton.Click());
            Engine.Step();
            Assert.True(slot.SkipButton.gameObject.activeSelf);
            Assert.False(slot.ClaimButton.gameObject.activeSelf);
            Assert.False(Slot(2).OpenButton.gameObject.activeSelf);

            // Expiring the shared slot timer turns skip into claim. Claiming stops the slot's
            // group timer, and the claim window grants this chest's rewards: 50 coins and 2
            // diamonds.
            TimeUp(Scenes.ChestSlotsTimerID);
            Assert.True(slot.ClaimButton.Click());
            Assert.Equal(TimerController.TimerState.NotRunning, slot.GroupTimer.State);
            Assert.True(((ClaimBriefcaseWindowController)Focus.WindowController).ClaimButton.Click());
            Assert.Equal(50, Currency.Instance.Coins);
            Assert.Equal(2, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Engine.RunFrames(2);
            // After two frames the server's slot list is empty and the chest opening has been
            // logged.
            Assert.Equal("[]", ServerData("ChestSlots"));
            Assert.Contains(Debug.Lines, l => l.Contains("opened_chest") && l.Contains("Tutorial"));
        }

        [Fact]
        public void BackKeyOnTheClaimWindowTakesTheChest()
        {
            StartMain();
            ChestFromServer(ChestSlotID.Slot1, ChestID.Tutorial);
            Assert.True(Slot(1).OpenButton.Click());
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).UnlockButton.Click());
            Engine.Step();
            TimeUp(Scenes.ChestSlotsTimerID);
            Assert.True(Slot(1).ClaimButton.Click());
            Engine.RunFrames(2);
            // Pressing back on the claim window closes it and still grants the chest's coins.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.Step();
            Assert.Null(Focus);
            Assert.Equal(50, Currency.Instance.Coins);
        }

        [Fact]
        public void ChestClaimedFromItsWindowLeavesAnotherSlotsClaim()
        {
            StartMain();
            GlobalData.HintsData.AlbumTutorial5Played = true;
            ChestFromServer(ChestSlotID.Slot1, ChestID.Tutorial);
            ChestFromServer(ChestSlotID.Slot2, ChestID.Tutorial);
            Assert.True(Slot(2).OpenButton.Click());
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).UnlockButton.Click());
            Engine.Step();
            TimeUp(Scenes.ChestSlotsTimerID);
            // Slot 1's preview window is closed with a ChestSlotSpeedupResult for 1; the unlock
            // running for slot 2 must stay with slot 2, and slot 2 must still be claimable.
            Assert.True(Slot(1).PreviewButton.Click());
            Focus.WindowController.CloseWindow(new ChestSlotSpeedupResult(1));
            Assert.Equal("slot2", Slot(2).GroupTimer.TimerParam);
            Assert.True(Slot(2).ClaimButton.gameObject.activeSelf);
        }

        [Fact]
        public void ChestsPreviewHoldsTheCardsTheServerGives()
        {
            StartMain();
            var chests = new[] { ChestID.Tutorial, ChestID.Free, ChestID.Skull };
            for (int i = 0; i < chests.Length; i++)
            {
                // Adding i to Slot1 reaches the later slots, so each chest in the list goes into
                // its own slot.
                ChestFromServer(ChestSlotID.Slot1 + i, chests[i]);
                // The cards and amounts the server gives for the slot must match the chest's
                // preview cards, in the same order.
                var given = ChestManager.Instance.GetSlotReward(ChestSlotID.Slot1 + i).Cards.Select(c => c.ID + " x" + c.Amount);
                var preview = SoccerCurrency.SoccerInstance.GetChest(chests[i], ChestSecondaryID.Undefined).ConditionalReward.Cards;
                Assert.Equal(given, preview.Select(c => c.CardID + " x" + c.Amount));
            }
        }

        [Fact]
        public void SpeedingUpForGemsIsRefusedWithoutGems()
        {
            StartMain();
            ChestFromServer(ChestSlotID.Slot2, ChestID.Tutorial);
            Assert.True(Slot(2).OpenButton.Click());
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).UnlockButton.Click());
            Engine.Step();

            Assert.True(Slot(2).SkipButton.Click());
            var speedup = (ChestSlotSpeedupWindowController)Focus.WindowController;
            // Skipping slot 2's unlocking chest costs 11 gems.
            Assert.Equal("11", speedup.SkipPrice.ValueText.text);
            // With too few diamonds, the skip opens the shop on its diamonds tab; closing the shop
            // returns focus to the same speedup window, and the timer keeps running.
            Assert.True(speedup.SkipButton.Click());
            Assert.Equal(WindowID.ShopWindow, Focus.WindowId);
            Assert.Equal(NewShopWindowController.Tab.Diamonds, Focus.Context);
            Focus.WindowController.CloseWindow();
            Assert.Same(speedup, Focus.WindowController);
            Assert.Equal(TimerController.TimerState.Running, Slot(2).GroupTimer.State);

            // After 15 diamonds are added, the skip is paid and leaves 4 of them; it opens the
            // claim window and stops the slot's timer.
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Diamonds, 15) });
            Assert.True(speedup.SkipButton.Click());
            Assert.Equal(4, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.IsType<ClaimBriefcaseWindowController>(Focus.WindowController);
            Assert.Equal(TimerController.TimerState.NotRunning, Slot(2).GroupTimer.State);
            Engine.RunFrames(2);
            // A further skip of slot 2 at price 5, asked of the server directly, is answered with
            // a Fail key.
            Assert.True(Answer("SkipSlotChest", new Dictionary<string, object> { { "SlotId", "Slot2" }, { "Price", 5 } }).ContainsKey("Fail"));
        }

        [Fact]
        public void VideoTakesTimeOffTheUnlockAndAnExpiredTimerMovesToTheFirstChest()
        {
            StartMain();
            // A chest with a UT of 4 * 3600 is placed straight into slot 3 and added to the slots,
            // without asking the server.
            ChestManager.Instance.SlotRewards = new List<ChestSlotReward> { new ChestSlotReward { ChestId = ChestID.Tutorial, SlotId = ChestSlotID.Slot3, UT = 4 * 3600 } };
            ChestManager.Instance.AddChestsToSlots(true);
            Assert.True(Slot(3).OpenButton.Click());
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).UnlockButton.Click());
            Engine.Step();
            Assert.True(Slot(3).SkipButton.Click());
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).VideoButton.Click());
            // The video takes half an hour off, so the remaining time must be within five seconds
            // below 3.5 hours.
            Assert.InRange(Slot(3).GroupTimer.GetRemainingTimeInSeconds(), 3.5f * 3600 - 5, 3.5f * 3600);

            var timers = Singleton<TimerManager>.Instance.tm;
            // Restarting the shared slot timer with zero time makes it expire at once. On the next
            // step the timer moves onto the first chest, in slot 3, and that slot becomes
            // claimable.
            timers.StartTimer(Scenes.ChestSlotsTimerID, 0, null);
            Engine.Step();
            Assert.Equal("slot3", Slot(3).GroupTimer.TimerParam);
            Assert.True(Slot(3).ClaimButton.gameObject.activeSelf);
        }

        [Fact]
        public void FreeChestIsReadyAfterItsTimer()
        {
            StartMain();
            var free = Find<FreeChestTimer>();
            // The offers' period begun at sign-in brings its free chest.
            Assert.False(free.TimerDisplay.activeSelf);
            // The first click starts the free chest: the ready flag clears, and the loading view
            // shows until the server's chest arrives.
            Assert.True(free.OpenButton.Click());
            Assert.False(GlobalData.ApplicationDataLoaded.FreeChestReady);
            Assert.True(free.LoadingChestObj.activeSelf);
            Assert.False(free.OpenChestObj.activeSelf);
            // A second click during loading is accepted, but only one opening is logged.
            Assert.True(free.OpenButton.Click());
            Assert.Single(Debug.Lines, l => l.Contains("opened_chest") && l.Contains("Free"));
            // Once the claim window has focus, the timer shows the time left to the period's end,
            // just under four hours.
            Assert.True(Engine.RunUntil(() => Focus != null, 5));
            Assert.False(free.LoadingChestObj.activeSelf);
            Assert.True(free.TimerDisplay.activeSelf);
            Assert.Equal("3h 59m", free.TimerText.text);

            // The period's time runs out, here and on the server: the next period brings the next chest.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "PeriodEnd", DateTime.UtcNow.Ticks.ToString() } } }, null, null);
            // With the server's period end at now and the local period timer expired, the next
            // period begins and the free chest can be opened a second time.
            TimeUp(OfferManager.PeriodTimerRef.TimerID);
            Assert.True(Engine.RunUntil(() => !free.TimerDisplay.activeSelf, 5));
            Assert.True(free.OpenButton.Click());
            Assert.Equal(2, Debug.Lines.Count(l => l.Contains("opened_chest") && l.Contains("Free")));
        }

        [Fact]
        public void FreeChestNotOpenedIsReadyOnTheNextLaunchInItsPeriodAndOnlyOnce()
        {
            StartMain();
            // The first relaunch, in the same period, finds the unopened free chest ready and
            // opens it, so the second relaunch finds it not ready.
            foreach (bool ready in new[] { true, false })
            {
                NewRun();
                // Scenes are registered again after each NewRun, before the managers load.
                Scenes.RegisterAll();
                StartMain();
                Assert.Equal(ready, Find<FreeChestTimer>().OpenButton.Click());
                Engine.RunFrames(2);
            }
        }

        [Fact]
        public void SkullsFillTheSkullChestAndStartItsTimer()
        {
            // The display starts from 27 − 5 = 22 and shows +3, the part that fits up to 25;
            // AfterSkullAdded then shows 25/25 and clears the added count.
            GlobalData.StatsData.ChestSkulls = 27;
            GlobalData.StatsData.ChestSkullsAdded = 5;
            StartMain();
            var skull = Find<SkullChestTimer>();
            Assert.Equal("22/25", skull.SkullCountText.text);
            Assert.Equal("+3", skull.SkullAdded.AddedSkull.text);
            skull.SkullAdded.AfterSkullAdded();
            Assert.Equal("25/25", skull.SkullCountText.text);
            Assert.Equal(0, GlobalData.StatsData.ChestSkullsAdded);

            // Opening spends every skull, the two above the cap included, and starts a timer of
            // 86400 seconds.
            Assert.True(skull.OpenButton.Click());
            Assert.Equal(0, GlobalData.StatsData.ChestSkulls);
            Assert.Equal(TimerController.TimerState.Running, skull.Timer.State);
            Assert.InRange(skull.Timer.GetRemainingTimeInSeconds(), 86390, 86400);
            // The loading view shows until the server's chest comes, and then the timer.
            Assert.True(skull.LoadingChestObj.activeSelf);
            Assert.False(skull.TimerDisplay.activeSelf);
            Assert.False(skull.OpenButton.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => skull.TimerDisplay.activeSelf, 5));
            Assert.False(skull.LoadingChestObj.activeSelf);

            // Ending the added animation again with nothing added shows 0/25 after a step.
            skull.SkullAdded.AfterSkullAdded();
            Engine.Step();
            Assert.Equal("0/25", skull.SkullCountText.text);
        }

        [Fact]
        public void ChestIDsRoundTripThroughTheServersStrings()
        {
            // Every ChestID, Undefined included, must come back unchanged from its string form.
            foreach (ChestID id in Enum.GetValues(typeof(ChestID)))
                Assert.Equal(id, ChestIDUtils.ChestStringToID(ChestIDUtils.ChestIDToString(id)));
            Assert.Equal("UNDEF", ChestIDUtils.ChestIDToString(ChestID.Undefined));
            Assert.Equal(ChestSecondaryID.Worst, ChestIDUtils.ChestSecondaryStringToID(ChestIDUtils.ChestSecondaryIDToString(ChestSecondaryID.Worst)));
            // An unknown or null chest string gives Undefined, and "slot3" gives an Undefined
            // slot.
            Assert.Equal(ChestID.Undefined, ChestIDUtils.ChestStringToID("Gold"));
            Assert.Equal(ChestID.Undefined, ChestIDUtils.ChestStringToID(null));
            Assert.Equal(ChestSlotID.Undefined, ChestIDUtils.ChestSlotStringToID("slot3"));

            StartMain();
            PlayfabManager.Instance.AddChestToPlayer(ChestSlotID.Slot4, ChestID.Skull, false, false, false, 30);
            Engine.RunFrames(2);
            // JsonUtility cannot parse a bare array, so the stored slot list is wrapped as the
            // SlotRewards field of a ChestsData.
            var held = JsonUtility.FromJson<ChestsData>("{\"SlotRewards\":" + ServerData("ChestSlots") + "}").SlotRewards.Single();
            Assert.Equal(ChestID.Skull, held.ChestId);
            Assert.Equal(ChestSlotID.Slot4, held.SlotId);
            // The stored chest keeps its type and slot, with a UT of 86400.
            Assert.Equal(86400, held.UT);
        }

        [Fact]
        public void SlotsAreKeptInTheChestStore()
        {
            StartMain();
            // Two rewards are put straight into the manager: a skull chest in slot 2 and a free
            // chest in the free slot.
            ChestManager.Instance.SlotRewards = new List<ChestSlotReward>
            {
                new ChestSlotReward { ChestId = ChestID.Skull, SlotId = ChestSlotID.Slot2 },
                new ChestSlotReward { ChestId = ChestID.Free, SlotId = ChestSlotID.FreeSlot }
            };
            ChestManager.Instance.AddChestsToSlots(true);
            Assert.True(Slot(2).OpenButton.gameObject.activeSelf);
            // Index 5 holds no stored entry, and the first occupied index is 2.
            Assert.Null(GlobalData.TruhlyData.GetTruhla(5));
            Assert.Equal(2, GlobalData.TruhlyData.GetIndexOfFirstOccupiedSlot());

            // After a relaunch, the store still holds the skull chest in slot 2 and reports Slot1
            // as free; once slot 2 is cleared and the game relaunched, the first occupied index is
            // 0.
            NewRun();
            Assert.Equal(ChestID.Skull, GlobalData.TruhlyData.GetTruhla(2).ChestID);
            Assert.Equal(ChestSlotID.Slot1, GlobalData.TruhlyData.GetFreeChestSlot());
            GlobalData.TruhlyData.ClearTruhlu(2);
            NewRun();
            Assert.Equal(0, GlobalData.TruhlyData.GetIndexOfFirstOccupiedSlot());
        }
    }
}
