/*
 * Exercises the daily reward window, the free-coins offer and the coin multiplier timer on the
 * main screen. Windows are reached through their OpenWindowButton, and reward days through the
 * children of the window's DailyRewardsRootTransform. Timers are ended with TimeUp instead of
 * being waited out, so a test can step from one day or offer period to the next within a few
 * frames. State is read back locally through GlobalData and Currency, and from the server's copy
 * through ServerData.
 */
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using DorlaVia.Utils;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class DailyTests : MainScreenTest
    {
        /// <summary>
        /// Day numbers are 1-based: day 1 is child 0 of the rewards root.
        /// </summary>
        private static DailyRewardItemController Day(DailyRewardsController window, int day)
        {
            return window.DailyRewardsRootTransform.GetChild(day - 1).GetComponent<DailyRewardItemController>();
        }

        /// <summary>
        /// Clicks the main screen's daily-rewards button and returns the window that took focus;
        /// the test fails if the button ignores the click.
        /// </summary>
        private static DailyRewardsController OpenDailyRewards()
        {
            Assert.True(Find<OpenWindowButton>(b => b.WindowID == WindowID.DailyRewardWindow).GetComponent<Button>().Click());
            return (DailyRewardsController)Focus.WindowController;
        }

        [Fact]
        public void TodaysRewardIsClaimedOnceAndTheNextDayIsLocked()
        {
            // With false, nothing is focused right after start, and the daily window opens by
            // itself within 5 frames.
            StartMain(false);
            Assert.Null(Focus);
            Assert.True(Engine.RunUntil(() => Focus != null, 5));
            Assert.Equal(WindowID.DailyRewardWindow, Focus.WindowId);
            var window = (DailyRewardsController)Focus.WindowController;
            Assert.True(Day(window, 1).ClaimableGO.activeSelf);
            Assert.True(Day(window, 2).DisabledGO.activeSelf);

            // Closing the window claims today's reward: 20 coins and index 1, and two frames later
            // the server's DailyRewardIndex holds "1".
            Assert.True(window.CloseButton.Click());
            Assert.Empty(WindowMgr.OpenedWindows);
            Assert.Equal(20, Currency.Instance.Coins);
            Assert.Equal(1, GlobalData.ApplicationData.DailyRewardIndex);
            Engine.RunFrames(2);
            Assert.Equal("1", ServerData("DailyRewardIndex"));

            window = OpenDailyRewards();
            Engine.RunFrames(30);
            Assert.True(Day(window, 1).ClaimedGO.activeSelf);
            Assert.True(Day(window, 2).DisabledGO.activeSelf);
            Assert.False(window.ClaimButton.gameObject.activeSelf);
            Assert.False(window.VideoButton.gameObject.activeSelf);
            Assert.True(window.TimerGameObject.activeSelf);
            // A second claim on the same day is refused, so the coins stay at 20.
            DailyRewardsMgr.ClaimReward(false);
            Assert.Equal(20, Currency.Instance.Coins);

            // Ending the daily timer unlocks day 2 and hides the countdown.
            TimeUp(Scenes.DailyTimerID);
            Assert.True(Day(window, 2).ClaimableGO.activeSelf);
            Assert.False(window.TimerGameObject.activeSelf);
        }

        [Fact]
        public void DoubledClaimAfterAFinishedVideo()
        {
            StartMain();
            var window = OpenDailyRewards();
            Engine.RunFrames(20);
            // Neither signal may claim the reward: the first names another video and the second
            // carries false, so the reward is still claimable afterwards.
            var videos = Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal;
            videos.Dispatch("OtherVideo", true);
            videos.Dispatch("DailyRewardDouble", false);
            Assert.True(DailyRewardsMgr.Claimable);

            // The video button claims double, 20 × 2 = 40 coins, hides itself and logs the ad as
            // shown.
            Assert.True(window.VideoButton.Click());
            Assert.Equal(40, Currency.Instance.Coins);
            Assert.False(DailyRewardsMgr.Claimable);
            Assert.False(window.VideoButton.gameObject.activeSelf);
            Assert.Contains(Debug.Lines, l => l.Contains("Ads: shown"));

            // Releasing Escape closes the window, and the coins stay at 40, so closing after the
            // doubled claim grants nothing more.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.Step();
            Assert.Empty(WindowMgr.OpenedWindows);
            Assert.Equal(40, Currency.Instance.Coins);
        }

        [Fact]
        public void ServersDailyStateIsAppliedAndAChestDayIsClaimedOnlyByItsButton()
        {
            StartMain();
            // Index 29 wraps around: claiming it gives 30 diamonds and resets the index to 0.
            GlobalData.ApplicationData.DailyRewardIndex = 29;
            DailyRewardsMgr.ClaimReward(false);
            Assert.Equal(30, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Equal(0, GlobalData.ApplicationData.DailyRewardIndex);
            Engine.RunFrames(2);

            // The InitializeDailyReward answer is taken first. Local state is then made stale
            // (index 5, daily timer removed, so claimable), and parsing the answer visibly
            // restores index 0 and makes the reward unclaimable.
            var answer = Answer("InitializeDailyReward", null);
            GlobalData.ApplicationData.DailyRewardIndex = 5;
            Singleton<TimerManager>.Instance.tm.RemoveTimer(Scenes.DailyTimerID);
            Assert.True(DailyRewardsMgr.Claimable);
            PlayfabManager.Instance.ParseDailyRewardData(answer);
            Assert.Equal(0, GlobalData.ApplicationData.DailyRewardIndex);
            Assert.False(DailyRewardsMgr.Claimable);

            // A hand-built answer with day index 6, no seconds left and a chest day makes the
            // reward claimable again.
            PlayfabManager.Instance.ParseDailyRewardData(new PlayFab.Json.JsonObject { { "DailyRewardIndex", 6L }, { "NextRewardSeconds", 0L }, { "IsChest", true } });
            Assert.True(DailyRewardsMgr.Claimable);
            object closed = null;
            // Gives the button a fresh close event and listens on it, to check that closing
            // reports the daily window's id. Closing without claiming leaves the chest day
            // claimable.
            Find<OpenWindowButton>(b => b.WindowID == WindowID.DailyRewardWindow).OnCloseAction = new MyCloseEvent();
            Find<OpenWindowButton>(b => b.WindowID == WindowID.DailyRewardWindow).OnCloseAction.AddListener((detail, result) => closed = detail.WindowId);
            var window = OpenDailyRewards();
            Assert.True(window.CloseButton.Click());
            Assert.Equal(WindowID.DailyRewardWindow, closed);
            Assert.True(DailyRewardsMgr.Claimable);

            window = OpenDailyRewards();
            Engine.RunFrames(20);
            Assert.False(window.ClaimButton.gameObject.activeSelf);
            // The claim button is not shown at first, so RunUntil keeps clicking until a click is
            // accepted, within 80 frames.
            Assert.True(Engine.RunUntil(() => window.ClaimButton.Click(), 80));
            // A chest day shows the loading pop-up and moves the index to 7, but gives no coins.
            Assert.True(window.LoadingPopUp.activeSelf);
            Assert.Equal(7, GlobalData.ApplicationData.DailyRewardIndex);
            Assert.Equal(0, Currency.Instance.Coins);
        }

        [Fact]
        public void FreeCoinsAreGivenWhenTheTimerHasRunOutAndNotBefore()
        {
            StartMain();
            var free = Find<FreeOfferTimerController>();
            int obtained = 0;
            FreeOfferTimerController.OnFreeOfferObtained.AddListener(() => obtained++);
            // While the free-offer timer runs, the reward button refuses the click and no coins
            // are given.
            Assert.False(free.GetRewardButton.Click());
            Assert.Equal(0, Currency.Instance.Coins);

            TimeUp(FreeOfferTimerController.FreeOfferTimerID);
            // Once the timer has ended, the click gives 24 coins, opens the free-offer window and
            // fires OnFreeOfferObtained once. It also hides the button and restarts the timer at
            // four hours, checked with a 5-second margin.
            Assert.True(free.GetRewardButton.Click());
            Assert.Equal(24, Currency.Instance.Coins);
            Assert.IsType<FreeOfferWindowController>(Focus.WindowController);
            Assert.Equal("24", free.CurrencyText.ValueText.text);
            Assert.Equal(1, obtained);
            Assert.InRange(free.GetRemainingTimeInSeconds(), 4 * 3600 - 5, 4 * 3600);
            Assert.False(free.GetRewardButton.gameObject.activeSelf);
            Assert.Contains(Debug.Lines, l => l.Contains("free_coins 24"));

            // A shop button built here is clicked once while the offer timer runs and once after
            // it has ended; the log has to show a shop_show line for both Offers and Coins.
            var shop = Inspector.Make<OpenWindowButton>("Shop", b =>
            {
                b.gameObject.AddComponent<Button>();
                b.WindowID = WindowID.ShopWindow;
            });
            Assert.True(shop.GetComponent<Button>().Click());
            TimeUp(FreeOfferTimerController.FreeOfferTimerID);
            Assert.True(shop.GetComponent<Button>().Click());
            Assert.Contains(Debug.Lines, l => l.Contains("shop_show Offers, Main"));
            Assert.Contains(Debug.Lines, l => l.Contains("shop_show Coins, Main"));
        }

        [Fact]
        public void CoinMultiplierShowsItsTimeUntilItsEnd()
        {
            StartMain();
            var multiplier = Find<CoinMultiplierTimer>();
            Assert.True(multiplier.Placeholder.activeSelf);

            // A 90-second timer shows as 00:01:30 and replaces the placeholder after one step;
            // ending the timer brings the placeholder back.
            Singleton<TimerManager>.Instance.tm.StartTimer(SoccerCurrency.CoinMultiplierTimerID, 90, null);
            Engine.Step();
            Assert.True(multiplier.TimerDisplay.activeSelf);
            Assert.False(multiplier.Placeholder.activeSelf);
            Assert.Equal("00:01:30", multiplier.RemainingTimeText.text);

            TimeUp(SoccerCurrency.CoinMultiplierTimerID);
            Assert.False(multiplier.TimerDisplay.activeSelf);
            Assert.True(multiplier.Placeholder.activeSelf);
        }
    }
}
