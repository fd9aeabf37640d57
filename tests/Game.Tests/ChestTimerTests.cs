/*
 * Drives the main screen's chest widgets through real clicks and frame steps, then checks the
 * coins, server data and slot state that follow. Each test calls StartMain first, finds the live
 * component, and acts on it through its buttons or through dispatched loading signals. It then
 * advances the engine with Step, RunFrames or RunUntil, so that deferred updates have landed
 * before the asserts. Focus.WindowController is cast to the window each click is expected to have
 * opened, so a wrong window fails at the cast.
 */
using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Purchasing;
using DorlaVia.Timer;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The chests and timers of the main screen as a player meets them.</summary>
    public class ChestTimerTests : MainScreenTest
    {
        [Fact]
        public void ChestSpedUpByAVideoIsClaimedOnceAndLeavesItsSlot()
        {
            StartMain();
            // Puts a Tutorial chest in slot 1; the two frames that follow give the slot time to
            // show it before its buttons are clicked.
            PlayfabManager.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Tutorial, false);
            Engine.RunFrames(2);
            var slot = Find<LinkedChestTimer>(s => s.SlotIndex == 1);
            Assert.True(slot.OpenButton.Click());
            // Unlocking starts the chest's wait; the step lets the slot bring up its skip button
            // before that button is clicked.
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).UnlockButton.Click());
            Engine.Step();
            Assert.True(slot.SkipButton.Click());
            // The video ends the wait at once, which opens the claim window cast on the next line.
            Assert.True(((ChestSlotSpeedupWindowController)Focus.WindowController).VideoButton.Click());

            Assert.True(((ClaimBriefcaseWindowController)Focus.WindowController).ClaimButton.Click());
            Engine.RunFrames(2);
            // Claiming gives 50 coins, and afterwards the server's ChestSlots entry is an empty
            // JSON array. The local slot reads Undefined and its open button is hidden, so the
            // same chest cannot be claimed a second time.
            Assert.Equal(50, Currency.Instance.Coins);
            Assert.Equal("[]", ServerData("ChestSlots"));
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.GetTruhla(1).ChestID);
            Assert.False(slot.OpenButton.gameObject.activeSelf);
        }

        [Fact]
        public void SkullCountShowsTheAddedSkullsWhenTheirClipEnds()
        {
            // Seven skulls, four of them just added: the counter first shows 7 - 4 = 3, and it
            // shows the full 7 once the added-skulls clip has played, within 60 frames.
            GlobalData.StatsData.ChestSkulls = 7;
            GlobalData.StatsData.ChestSkullsAdded = 4;
            StartMain();
            var skull = Find<SkullChestTimer>();
            Assert.Equal("3/25", skull.SkullCountText.text);
            Assert.True(Engine.RunUntil(() => skull.SkullCountText.text == "7/25", 60));
        }

        [Fact]
        public void FreeAndSkullChestsAwayFromTheScreenHearNothingAndCountAgainOnTheirReturn()
        {
            StartMain();
            var free = Find<FreeChestTimer>();
            var skull = Find<SkullChestTimer>();
            // Both widgets are deactivated before the loaded signals fire. The blanked timer text
            // stays empty and neither timer display turns on, so inactive widgets ignore those
            // signals.
            free.gameObject.SetActive(false);
            skull.gameObject.SetActive(false);
            free.TimerText.text = "";
            PlayfabManager.Instance.OnFreeChestLoaded.Dispatch();
            PlayfabManager.Instance.OnSkullChestLoaded.Dispatch();
            Engine.Step();
            Assert.Equal("", free.TimerText.text);
            Assert.False(free.TimerDisplay.activeSelf);
            Assert.False(skull.TimerDisplay.activeSelf);

            // Reactivating the free chest fills its timer text on the next step, with no new
            // loaded signal.
            free.gameObject.SetActive(true);
            Engine.Step();
            Assert.NotEqual("", free.TimerText.text);
            // Without the skull-added clip the count is shown at once.
            skull.SkullAdded = null;
            GlobalData.StatsData.ChestSkulls = 9;
            // No frame runs before the assert, so the count has to be written during SetActive
            // itself.
            skull.gameObject.SetActive(true);
            Assert.Equal("9/25", skull.SkullCountText.text);
        }

        [Fact]
        public void PaidInstantChestsAndCoinMultiplierRunTheirTimers()
        {
            StartMain();
            // The store has to finish initializing, within 20 frames, before any purchase button
            // can buy.
            Assert.True(Engine.RunUntil(() => IAPManager.Instance.Initialized, 20));
            foreach (var product in new[] { "instant_chests", "coin_multiplier" })
            {
                Assert.True(Find<Button>(b => b.name == "ShopButton").Click());
                // Instant chests are on the shop tab with index 3; the coin multiplier is bought
                // from the tab the shop opens on.
                if (product == "instant_chests")
                    Assert.True(((NewShopWindowController)Focus.WindowController).TabButtons[3].Button.Click());
                // Both the store payment and the server's receipt check are primed for the next
                // purchase, so each pass of the loop primes them again.
                StoreStandIn.PayNextPurchase();
                PlayFabServer.AcceptNextReceipt();
                Assert.True(Find<PurchaseButton>(b => b.ProductID == product).GetComponent<Button>().Click());
                Engine.RunFrames(5);
                Focus.WindowController.CloseWindow();
            }

            Assert.Equal(TimerController.TimerState.Running, ChestManager.Instance.InstantChestsTimer.State);
            Assert.True(Find<InstantChestsTimer>().TimerDisplay.activeSelf);
            Assert.Equal(2, GlobalData.ApplicationData.CoinsMultiplier);
            Assert.True(Find<CoinMultiplierTimer>().TimerDisplay.activeSelf);
            // 86400 seconds is one day; the 10-second margin covers the frames run since the
            // purchase.
            Assert.InRange(Find<CoinMultiplierTimer>().GetRemainingTimeInSeconds(), 86390, 86400);
        }
    }
}
