/*
 * Exercises the soccer campaign: the campaign screen's season pages and its last-level pointer,
 * starting a match, opponent teams scaled against the player's team quality, and stars, season
 * rewards and saved progress. Every test's constructor loads the managers scene and waits until
 * sign-in has loaded. The level screen is registered as a probe that records what PrepareScreen
 * receives, so starting a match can be checked without running one. Progress and the baseline
 * quality are stored through the PlayFab client, and NewRun followed by Launch acts as the next
 * launch, to check what comes back.
 */
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.CampaignScreen;
using Assets.Scripts.SoccerMatchManager;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ScreenGame = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class CampaignTests : EngineTest
    {
        /// <summary>Stands for the Level screen and keeps what it was prepared with.</summary>
        private class ScreenProbe : BaseScreenController
        {
            /// <summary>
            /// Set by PrepareScreen; its first element is the CampaignLevelSettings the match was
            /// started with.
            /// </summary>
            public object[] Params;
            public override void PrepareScreen(object[] paramList) { Params = paramList; }
        }

        /// <summary>
        /// Assigned by the registered scene factory whenever the level screen loads.
        /// </summary>
        private ScreenProbe _level;
        private SoccerCampaignsManager _campaign;

        public CampaignTests()
        {
            Launch();
        }

        /// <summary>The start's managers, the player signed in with the starter card.</summary>
        private void Launch()
        {
            Scenes.RegisterAll();
            // This is registered before the managers load, so the level screen resolves to the
            // probe.
            Engine.RegisterScene(ScreenIDs.LEVEL_SCREEN, () => _level = new GameObject("Level").AddComponent<ScreenProbe>());
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => ScreenGame.Instance != null && !PlayfabManager.Instance.IsLoading, 100));
            // The campaign manager singleton is kept once the Game instance exists and the PlayFab
            // manager has finished loading.
            _campaign = SoccerCampaignsManager.Instance;
        }

        private CampaignScrollController OpenCampaignScreen()
        {
            Assert.True(ScreenGame.ScreenMgr.ChangeScreen(ScreenIDs.CAMPAIGN_SCREEN));
            Assert.True(Engine.RunUntil(() => ScreenGame.ScreenMgr.CurrentScreenID == ScreenIDs.CAMPAIGN_SCREEN, 200));
            return Object.FindObjectOfType<CampaignScrollController>();
        }

        private Transform MatchView(CampaignScrollController scroll, int season, string match)
        {
            // Gives the view transform of a match, found by season index and match ID; tests
            // compare it with the pointer's parent to see which match the pointer sits on.
            return scroll.SeasonControllers[season].GetMatchController(match).View.transform;
        }

        [Fact]
        public void CampaignScreenPagesTheSeasonsAndItsPointerStartsTheCurrentMatch()
        {
            var scroll = OpenCampaignScreen();

            // There are two seasons, and the scroller's third explicit page is the last-page
            // dummy; only one page can be reached while the second season is still locked.
            Assert.Equal(new[] { "Season1", "Season2" }, scroll.SeasonControllers.Select(s => s.UniqueID.Value));
            Assert.Same(scroll.LastPageDummy, scroll.Scroller.ExplicitPages[2]);
            Assert.Equal(1, scroll.Scroller.MaxPages);
            // With no stars yet, the pointer sits on the first match; the second match is shown
            // but its button is disabled, and the third is hidden.
            Assert.Same(MatchView(scroll, 0, "CampMatch1"), scroll.LastLevelPointer.transform.parent);
            Assert.False(scroll.SeasonControllers[0].GetMatchController("CampMatch2").View.Button.enabled);
            Assert.False(scroll.SeasonControllers[0].GetMatchController("CampMatch3").gameObject.activeSelf);

            // The start button leads to the level screen. The probe then holds the season, match
            // and opponent the match was started with, and the season is remembered as the last
            // one played.
            Assert.True(GameObject.Find("ButtonStartMatch").GetComponent<UnityEngine.UI.Button>().Click());
            Assert.True(Engine.RunUntil(() => ScreenGame.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 200));
            var settings = (CampaignLevelSettings)_level.Params[0];
            Assert.Equal(new[] { "Season1", "CampMatch1", "Zurich Lions" }, new[] { settings.SeasonID, settings.MatchID, settings.OpponentName });
            Assert.Equal("Season1", GlobalData.CampaignGlobalData.LastCampID);

            // A pointer with no scroll controller hides itself.
            var pointer = new GameObject("Pointer").AddComponent<LastLevelPointerController>();
            pointer.MoveToLastLevelPosition();
            Assert.False(pointer.gameObject.activeSelf);
        }

        [Fact]
        public void CampaignScreenOpensOnTheLastPlayedSeason()
        {
            // Three stars on each of the first season's two matches unlock the second season, so
            // the screen can open on it.
            _campaign.SetMatchStars("Season1", "CampMatch1", 3);
            _campaign.SetMatchStars("Season1", "CampMatch2", 3);
            GlobalData.CampaignGlobalData.LastCampID = "Season2";
            var scroll = OpenCampaignScreen();
            // One frame lets the scroller move to page 1, which is the second season.
            Engine.RunFrames(1);
            Assert.Equal(1, scroll.Scroller.CurrentPage);
        }

        [Fact]
        public void ManagersOutliveACopyDestroyedWithItsScene()
        {
            // A copy of each manager object is made and then destroyed; after a frame the first
            // instances are still the singletons, so destroying a copy does not take over or clear
            // Instance.
            var leagues = MultiplayerLeaguesManager.Instance;
            Object.Destroy(Object.Instantiate(_campaign.gameObject));
            Object.Destroy(Object.Instantiate(leagues.gameObject));
            Engine.RunFrames(1);
            Assert.Same(_campaign, SoccerCampaignsManager.Instance);
            Assert.Same(leagues, MultiplayerLeaguesManager.Instance);
        }

        [Fact]
        public void OpponentIsScaledAgainstTheBaselineQualitySavedOnce()
        {
            var season = _campaign.GetSoccerSeason("Season1");
            // The player's current team quality is what the first request saves as the season's
            // starting quality.
            float quality = LeveledCardPresets.Instance.GetPlayerTeamQuality();

            var settings = (CampaignLevelSettings)_campaign.GetCampaignLevelSettings("Season1", "CampMatch1");
            Assert.Equal(quality, season.StartingQuality);
            // The opponents are these four cards, sorted here only for the comparison, and at
            // least one of them is above level 1; the player's side is the single starter card.
            Assert.Equal(new[] { CardID.Moreau, CardID.Haas, CardID.Weber, CardID.Novak }, settings.OpponentTeam.Select(c => c.CardID).OrderBy(c => c));
            Assert.Contains(settings.OpponentTeam, c => c.Level > 1);
            Assert.Equal(CardID.Barnetta, settings.PlayerTeam.Single().CardID);

            // Adding a card and placing it as midfielder changes the team quality, yet the season
            // keeps its saved baseline on the next request.
            CardUtils.AddCards(CardID.Kowalski, 1, true);
            GlobalData.CampaignGlobalData.MidfielderEnumID = CardID.Kowalski;
            Assert.NotEqual(quality, LeveledCardPresets.Instance.GetPlayerTeamQuality());
            _campaign.GetCampaignLevelSettings("Season1", "CampMatch2");
            Assert.Equal(quality, season.StartingQuality);

            // Each card leads the shuffled team about as often as any other.
            Random.InitState(7);
            // With a fixed seed, 200 requests are made, and each of the four cards must lead
            // between 30 and 70 times, around the 50 expected from an even shuffle.
            var leads = Enumerable.Range(0, 200).Select(i => ((CampaignLevelSettings)_campaign.GetCampaignLevelSettings("Season1", "CampMatch1")).OpponentTeam[0].CardID).ToList();
            Assert.All(settings.OpponentTeam, c => Assert.InRange(leads.Count(l => l == c.CardID), 30, 70));

            // An unknown match gives null settings, and a match in an unknown season refuses to
            // start.
            Assert.Null(_campaign.GetCampaignLevelSettings("Season1", "NoSuchMatch"));
            Assert.False(_campaign.StartMatch("NoSuchSeason", "CampMatch1"));
        }

        [Fact]
        public void BaselineQualityMeasuredOnceComesBackOnTheNextLaunch()
        {
            float quality = LeveledCardPresets.Instance.GetPlayerTeamQuality();
            // The first request measures the baseline and stores it, and two frames let the save
            // go out.
            _campaign.GetCampaignLevelSettings("Season1", "CampMatch1");
            Engine.RunFrames(2);

            NewRun();
            Launch();
            // After the relaunch, the first season has the saved quality, while the second, never
            // requested, has 0.
            Assert.Equal(new[] { quality, 0f }, _campaign.Seasons.Select(s => ((SoccerSeason)s).StartingQuality));
        }

        [Fact]
        public void ProgressAndSeasonChestsClaimedComeBackOnTheNextLaunch()
        {
            PlayfabManager.Instance.OnMatchFinished("Season1", 0, 1, 2, 0, true);
            PlayfabManager.Instance.ClaimCampaignChest("Season1");
            // Two frames let the match result and the chest claim reach the stored data.
            Engine.RunFrames(2);

            NewRun();
            Launch();
            var season1 = _campaign.GetSoccerSeason("Season1");
            // After the relaunch, the season has 3 stars and its first reward claimed, and the
            // current match is the second one.
            Assert.Equal(new[] { 3, 1 }, new[] { season1.GetNumOfUnlockedStars(), season1.LastRewardClaimed });
            string seasonID, matchID;
            Assert.True(_campaign.GetCurrentMatch(out seasonID, out matchID));
            Assert.Equal("CampMatch2", matchID);
        }

        [Fact]
        public void StarsOfWonMatchesUnlockTheNextMatchAndTheSeasonRewardClaimedOnce()
        {
            var scroll = OpenCampaignScreen();
            var season1 = _campaign.GetSoccerSeason("Season1");
            var preset = season1.MatchStarsPreset;
            // For this preset, the loss gives 0 stars and the three wins give 3, 2 and 1 stars, in
            // the order they are listed.
            Assert.Equal(new[] { 0, 3, 2, 1 }, new[] { preset.CountStars(false, 3, 0), preset.CountStars(true, 2, 1), preset.CountStars(true, 1, 0), preset.CountStars(true, 1, 2) });

            _campaign.SetMatchStars("Season1", "CampMatch1", preset.CountStars(true, 2, 0));
            // Setting 1 star after 3 still leaves 3, so a match keeps its best result.
            _campaign.SetMatchStars("Season1", "CampMatch1", 1);
            Assert.Equal(3, season1.GetNumOfUnlockedStars());
            Assert.Same(MatchView(scroll, 0, "CampMatch2"), scroll.LastLevelPointer.transform.parent);
            // Three stars unlock the second match, and the pointer moves to it, but no season
            // reward can be claimed yet.
            Assert.Null(_campaign.GetSeasonIDWithClaimableReward());

            // Two more stars bring the season to five, which unlocks the second season and its
            // page and makes the first season's reward claimable.
            _campaign.SetMatchStars("Season1", "CampMatch2", preset.CountStars(true, 1, 0));
            Assert.Equal("Season2", _campaign.GetLastUnlockedSeasonID());
            Assert.Equal(2, scroll.Scroller.MaxPages);
            Assert.Equal("Season1", _campaign.GetSeasonIDWithClaimableReward());

            scroll.Scroller.GoToScreen(1);
            Assert.Equal("Brazil", scroll.CountryDisplay.TextCountryName.text);
            scroll.Scroller.GoToScreen(0);
            Assert.Equal("5/5", scroll.SeasonRewardController.StarsText.text);
            // The second click is refused while the claim is under way; the server's answer then
            // sets LastRewardClaimed to 1 and leaves the button non-interactable.
            Assert.True(scroll.SeasonRewardController.ClaimButton.Click());
            Assert.False(scroll.SeasonRewardController.ClaimButton.Click());
            Assert.True(Engine.RunUntil(() => season1.LastRewardClaimed == 1, 5)); // the server's answer, applied by PlayFabResultChecker.ClaimCampaignChest
            Assert.False(scroll.SeasonRewardController.ClaimButton.interactable);
            Assert.Equal(1, scroll.Scroller.CurrentPage);

            // SaveIfNeeded writes the season through PlayFab, and a frame later the stored user
            // data holds JSON with the three unlocked stars.
            _campaign.SaveIfNeeded();
            string saved = null;
            Engine.RunFrames(1);
            PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => saved = r.Data["Season1"].Value, null);
            Engine.RunFrames(1);
            Assert.Contains("\"UnlockedStars\":3", saved);

            // ResetProgress clears the stars, and the refresh moves the pointer back to the first
            // match.
            _campaign.ResetProgress();
            _campaign.RefreshLatestMatchProperties();
            Assert.Equal(0, season1.GetNumOfUnlockedStars());
            Assert.Same(MatchView(scroll, 0, "CampMatch1"), scroll.LastLevelPointer.transform.parent);
        }
    }
}
