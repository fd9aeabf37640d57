/*
 * Plays the main screen's flows end to end: it taps the Play, Tournament and Campaign buttons,
 * lets the engine run frames until the expected screen or window has focus, and then checks stats,
 * currency and window contents. PlayAgainTests and CampaignFromTheMainScreenTests begin at
 * MainScreenTest's StartMain, while CampaignResultTests opens the Level screen directly with
 * OpenLevel and ends each match through Match. Every wait goes through Engine.RunUntil with a
 * limit, so a stalled flow fails its assertion instead of hanging. Any GlobalData field or server
 * statistic a flow reads is set before the tap that starts the flow.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameCore = Assets.Scripts.Core.Game;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The main screen's Play and Tournament buttons, and the tournament screen, as the start joins them.</summary>
    public class PlayAgainTests : MainScreenTest
    {
        /// <summary>
        /// Returns the Button's Click result so callers can assert it; if no GameObject has that
        /// name, Find yields null and the GetComponent call throws instead of returning false.
        /// </summary>
        private static bool Tap(string name)
        {
            return GameObject.Find(name).GetComponent<Button>().Click();
        }

        /// <summary>
        /// Needs both the screen change and no focused window, so arriving with a window still open
        /// keeps waiting, up to the 20000 limit.
        /// </summary>
        private static bool RunUntilScreen(string screen)
        {
            return Engine.RunUntil(() => GameCore.ScreenMgr.CurrentScreenID == screen && Focus == null, 20000);
        }

        [Fact]
        public void PlayOnTheMainScreenStartsTheNextLeagueMatchWithAutoplayAfterFiveMatches()
        {
            StartMain();
            // Six recorded league matches puts the player past the five-match mark that the test
            // name ties to the autoplay button.
            GlobalData.StatsData.MatchesPlayedMultiplayer = 6;
            Assert.True(Tap("ButtonPlay"));
            Assert.True(Engine.RunUntil(() => GameCore.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 300));
            var level = Object.FindObjectOfType<LevelScreenController>();
            // The cast throws if the Level screen was given any settings type other than
            // MultiplayerLevelSettings.
            Assert.False(((MultiplayerLevelSettings)level.MatchManager.Settings).IsTournament);
            Assert.True(level.AutoplayButton.gameObject.activeInHierarchy);
            // The match is left to play itself out, so this long limit covers a whole match until
            // the after-level window takes focus.
            Assert.True(Engine.RunUntil(() => Focus != null && Focus.WindowId == WindowID.AfterLevelWindow, 20000));
            // The count set above is 6, so 7 shows this one match was counted exactly once.
            Assert.Equal(7, GlobalData.StatsData.MatchesPlayedMultiplayer);
        }

        [Fact]
        public void TournamentScreenShowsAFinishedTournamentOnceAndItsMatchComesBackToIt()
        {
            StartMain();
            GlobalData.StatsData.MatchesWonMultiplayer = 3;
            string player = PlayfabManager.Instance.PlayfabId;
            // The rival's 9 beats the player's 7, which puts the player in second place and gives
            // the "#2" asserted below.
            PlayFabServer.SetStatistic("rival", "tournament_daily_score", 9);
            PlayFabServer.SetStatistic(player, "tournament_daily_score", 7);
            // A reset time one minute in the past marks the daily tournament as already finished
            // when the screen opens.
            PlayFabServer.SetStatisticNextReset("tournament_daily_score", DateTime.UtcNow.AddMinutes(-1));
            long diamonds = Currency.Instance.GetCurrency(CurrencyID.Diamonds);

            Assert.True(Tap(ScreenIDs.CHAMPIONSHIP_SCREEN));
            Assert.True(Engine.RunUntil(() => Focus != null && Focus.WindowId == WindowID.TournamentResultWindow, 300));
            var result = (TournamentResultWindow)Focus.WindowController;
            Assert.Equal("#2", result.PositionText.text);
            // A finished tournament at second place pays 10 diamonds, and they are paid when the
            // result window opens, before Continue is pressed.
            Assert.Equal(diamonds + 10, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.True(result.ContinueButton.Click());
            Assert.True(RunUntilScreen(ScreenIDs.CHAMPIONSHIP_SCREEN));

            Assert.True(Tap("ButtonPlayTournament"));
            Assert.True(Engine.RunUntil(() => GameCore.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 300));
            Assert.True(Object.FindObjectOfType<MatchManager>().IsTournament);
            // The Next click sits inside the predicate so it is tried on each poll and succeeds
            // once the after-level window is focused.
            Assert.True(Engine.RunUntil(() => Focus != null && Focus.WindowController is AfterLevelController window && window.NextButton.Click(), 20000));
            Assert.True(Engine.RunUntil(() =>
            {
                // A special offer can appear on the way back; closing it on each poll lets the
                // screen change go through.
                if (Focus != null && Focus.WindowController is SpecialOfferWindowController offer) offer.CloseButton.Click();
                return GameCore.ScreenMgr.CurrentScreenID == ScreenIDs.CHAMPIONSHIP_SCREEN;
            }, 300));
            // Extra frames give the finished tournament's result window time to reappear; Focus
            // staying null shows it is shown only once.
            Engine.RunFrames(30);
            Assert.Null(Focus);
        }
    }

    /// <summary>The campaign's result window after a campaign match started from the campaign screen, with no league match before.</summary>
    public class CampaignFromTheMainScreenTests : MainScreenTest
    {
        [Fact]
        public void CampaignMatchReachesItsResultWindowAndContinuesToTheMainScreen()
        {
            StartMain();
            GlobalData.HintsData.GameTutorial1Played = true;
            // The tap is made by hand because Tap is private to PlayAgainTests.
            Assert.True(GameObject.Find(ScreenIDs.CAMPAIGN_SCREEN).GetComponent<Button>().Click());
            Assert.True(Engine.RunUntil(() => GameObject.Find("ButtonStartMatch") != null, 300));
            Engine.RunFrames(60);
            Assert.True(GameObject.Find("ButtonStartMatch").GetComponent<Button>().Click());
            AfterLevelController window = null;
            Assert.True(Engine.RunUntil(() =>
            {
                // A revive offer can interrupt the match; it is closed whenever it has focus so
                // the match can end.
                if (Focus != null && Focus.WindowController is ReviveOfferWindowController revive) revive.CloseButton.Click();
                // The result window is kept only while the campaign's after-level window is
                // focused, so Next is never clicked on another window.
                window = Focus != null && Focus.WindowId == WindowID.AfterLevelCampaign ? (AfterLevelController)Focus.WindowController : null;
                return window != null && window.NextButton.Click();
            }, 20000));
            Assert.True(Engine.RunUntil(() =>
            {
                if (Focus != null && Focus.WindowController is SpecialOfferWindowController offer) offer.CloseButton.Click();
                return GameCore.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN && Focus == null;
            }, 300));
            // Exactly one campaign match is recorded, counting either a win or a loss.
            Assert.Equal(1, GlobalData.StatsData.MatchesWonCampaign + GlobalData.StatsData.MatchesLostCampaign);
        }
    }

    /// <summary>The campaign's result window after a campaign match on the Level screen.</summary>
    public class CampaignResultTests : EndTest
    {
        public CampaignResultTests()
        {
            // The constructor loads the managers, so each test in the class starts with them ready
            // and opens the Level screen itself.
            LoadManagers();
        }

        [Fact]
        public void CampaignWinAndLossShowTheirResultAndContinueToTheMainScreen()
        {
            var settings = new CampaignLevelSettings { PlayerTeam = Team(CardID.Horvath), OpponentTeam = Team(CardID.Barnetta), SeasonID = "Season1", MatchID = "CampMatch1", OpponentName = "Zurich Lions" };
            OpenLevel(settings);
            // Eliminating player2's team ends the match as a win, so the title below is the
            // Victory term.
            Match.TeamEliminated(Match.player2);
            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelCampaign).WindowController;
            Assert.Equal("AfterLevel/Victory", window.TitleLocalize.Term);
            Assert.Equal("Zurich Lions", window.OpponentNameText.text);
            // The campaign result keeps its rewards display hidden.
            Assert.False(window.RewardsDisplay.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => window.NextButton.gameObject.activeInHierarchy, 100));
            ScreenAfter(ScreenIDs.MAIN_SCREEN, window.NextButton.Click);

            // The same settings are reused, so the second match differs only in how it ends.
            OpenLevel(settings);
            // Surrendering ends the match as a loss, giving the Defeat title.
            Match.Surrender();
            window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelCampaign).WindowController;
            Assert.Equal("AfterLevel/Defeat", window.TitleLocalize.Term);
            Assert.True(Engine.RunUntil(() => window.NextButton.gameObject.activeInHierarchy, 100));
            ScreenAfter(ScreenIDs.MAIN_SCREEN, window.NextButton.Click);
            // One win and one loss add up over the two matches in this test.
            Assert.Equal(1, GlobalData.StatsData.MatchesWonCampaign);
            Assert.Equal(1, GlobalData.StatsData.MatchesLostCampaign);
        }
    }
}
