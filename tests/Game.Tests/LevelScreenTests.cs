/*
 * Drives the Level screen with real taps and frame steps, building on the MatchTest and EndTest
 * bases. Each test starts a league or campaign match, clicks buttons the screen built, and
 * advances the engine clock with Engine.RunFrames, RunUntil or Step. It then checks
 * Time.timeScale, displayed text or match state. The campaign tests reach a match through
 * SoccerCampaignsManager once the managers scene has loaded, while the crown and header tests open
 * their screens through the window and screen managers. Time.timeScale is global, so each
 * assertion depends on the order of the clicks made before it.
 */
using System;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.CampaignScreen;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameCore = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>
    /// The Level screen as the start builds it: speed and pause, surrender from the back key, its
    /// displays, and the abilities the campaign's opponents hold.
    /// </summary>
    public class LevelScreenTests : MatchTest
    {
        /// <summary>
        /// Sums the health of the first active card on each side, so any damage dealt in a turn
        /// changes the total; Card returns null for an empty slot, so both slot 0 cards must still
        /// be on the field when this is called.
        /// </summary>
        private int Health()
        {
            return Card(Match.player1, 0).Health + Card(Match.player2, 0).Health;
        }

        [Fact]
        public void SpeedToggleAndPauseHoldUntilTurnedOff()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            // The first click turns fast speed on, and after five frames the global time scale
            // reads 10; the second click brings it back to 1.
            Assert.True(Match.SpeedToggleButton.Button.Click());
            Engine.RunFrames(5);
            Assert.Equal(10f, Time.timeScale);
            Assert.True(Match.SpeedToggleButton.Button.Click());
            Engine.RunFrames(5);
            Assert.Equal(1f, Time.timeScale);

            // A disabled manager leaves the speed alone.
            Match.enabled = false;
            // Two clicks while disabled leave the scale at 1, and the even number of clicks leaves
            // the button where it began before the manager is enabled again.
            Assert.True(Match.SpeedToggleButton.Button.Click());
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Match.SpeedToggleButton.Button.Click());
            Match.enabled = true;

            // A paused match plays no turn until it is resumed.
            int health = Health();
            Assert.True(Match.PauseButton.Click());
            Assert.True(Match.NextTurn.Click());
            // 200 frames of 0.1 s would be 20 s of game time, yet with the scale at 0 no turn is
            // played and the health sum stays the same despite the Next turn tap.
            Engine.RunFrames(200, 0.1f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(health, Health());
            // The Resume button is looked up by object name in the scene, so it must be the only
            // active object with that name.
            Assert.True(GameObject.Find("Resume").GetComponent<Button>().Click());
            // Next turn becomes interactable again only once the tapped turn has been played,
            // which shows the tap was held through the pause rather than dropped.
            Assert.True(Engine.RunUntil(() => Match.NextTurn.interactable, 500, 0.1f));
            Assert.Equal(1f, Time.timeScale);
            Assert.NotEqual(health, Health());

            // A screen left while paused is not paused when shown again, so Pause still holds.
            var screen = UnityEngine.Object.FindObjectOfType<LevelScreenController>();
            // Pause, then hide and show the screen; the next Pause click must give a scale of 0,
            // which holds only if reactivation cleared the paused state instead of the click
            // toggling it off.
            Assert.True(Match.PauseButton.Click());
            screen.SetActivated(false);
            screen.SetActivated(true);
            Assert.True(Match.PauseButton.Click());
            Assert.Equal(0f, Time.timeScale);
        }

        [Fact]
        public void ResumeDuringASpeedBurstGoesBackToTheSpeedBeforeThePause()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            Assert.True(Match.NextTurn.Click());
            Engine.Step(0.02f);
            // The speed burst button is live only during a turn, hence the Next turn tap and one
            // 0.02 s step before clicking it.
            Assert.True(UnityEngine.Object.FindObjectOfType<SpeedBurstController>().ActivateSpeedBurstButton.Click());
            Engine.RunFrames(3, 0.02f);
            Assert.True(Match.PauseButton.Click());
            Engine.Step(0.02f);
            Assert.True(GameObject.Find("Resume").GetComponent<Button>().Click());
            // Twenty more 0.02 s frames let the burst wear off; the scale must land at 1, the
            // speed before the pause, rather than at 0 or the burst speed.
            Engine.RunFrames(20, 0.02f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void MatchTutorialPutsItsBubblesAboveTheTeamTitles()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            var title = Match.PlayerTeamTitle.GetComponent<RectTransform>();
            // The team title is moved to (50, -300) so the expected bubble position can be
            // computed from known values.
            title.anchoredPosition = new Vector2(50, -300);
            ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(Example.Scenes.MatchTutorialPrefab))).GetComponent<TutorialLevelController>().InitializeTutorial(Match);
            var bubble = title.parent.Find("HintBubble").GetComponent<RectTransform>();
            // The bubble keeps the title's x and sits 2.5 title heights higher: with a 40-unit
            // title it ends up at (50, -200).
            Assert.Equal(new Vector2(50, -300 + title.sizeDelta.y * 2.5f), bubble.anchoredPosition);
        }

        [Fact]
        public void SurrenderFromTheBackKeyEndsTheMatch()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            // Releasing Escape opens the level settings window; two frames let the window manager
            // focus it before its controller is cast.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.RunFrames(2);
            var options = (LevelSettingsWindowController)GameCore.WindowMgr.FocusWindowDetail.WindowController;
            Assert.True(options.SurrenderButton.Click());
            // Surrender stops the game at once, but the Defeat result arrives over later frames,
            // hence the wait.
            Assert.False(Match.RunningGame);
            Assert.True(Engine.RunUntil(() => Match.BattleResult == MatchManager.Result.Defeat, 100, 0.1f));
        }

        /// <summary>The first campaign match, as the campaign screen's start button opens it.</summary>
        private void StartCampaignMatch(string season, string match)
        {
            // The loading flag must clear before the campaign manager's StartMatch is called; one
            // multiplayer win is recorded first.
            LoadManagers();
            Assert.True(Engine.RunUntil(() => !PlayfabManager.Instance.IsLoading, 100));
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            Assert.True(SoccerCampaignsManager.Instance.StartMatch(season, match));
            // The assignment inside the predicate stores the newly created MatchManager in Match,
            // so the tests can use it once the game is running.
            Assert.True(Engine.RunUntil(() => (Match = UnityEngine.Object.FindObjectOfType<MatchManager>()) != null && Match.RunningGame, 300));
        }

        [Fact]
        public void LevelScreenShowsTheStarGoalsTheScoreAndTheDamage()
        {
            StartCampaignMatch("Season1", "CampMatch1");
            Engine.Step();
            // The two star goals are found by object name; at the match start the first goal's on
            // display is active and the second's is not.
            var goals = new[] { "StarGoal1", "StarGoal2" }.Select(n => GameObject.Find(n).GetComponent<StarRequirementDisplay>()).ToArray();
            Assert.Equal(new[] { "Lose at most 1 players", "Score at least 2 goals" }, goals.Select(g => g.Localize.GetComponent<TextMeshProUGUI>().text));
            Assert.Equal(new[] { true, false }, goals.Select(g => g.ToggleDisplays.OnDisplays[0].activeSelf));
            var score = UnityEngine.Object.FindObjectOfType<ScoreDisplay>();
            Assert.Equal("0", score.Score1Field.text);

            // Emptying the opponent's first slot and reporting that card killed counts as a goal
            // for the player, so the first score goes from 0 to 1 after one step.
            Match.player2.ActiveCardsSlots[0].SetSlot(CardID.Undefined, 0);
            Match.player2.CardKilled(0);
            Engine.Step();
            Assert.Equal("1", score.Score1Field.text);

            // After a played turn, the player's first card carries a damage popup whose text
            // starts with a minus sign.
            PlayTurn();
            var popup = Match.player1.ActiveCardsSlots[0].AttachedCard.GetComponentInChildren<DamageAnimDisplay>();
            Assert.NotNull(popup);
            Assert.StartsWith("-", popup.Damage.text);
        }

        [Fact]
        public void EveryAbilityIsHeldByACampaignOpponentAndCastInItsMatch()
        {
            StartCampaignMatch("Season1", "CampMatch2");
            // Walks every season and match as (season ID, match ID) pairs, reads each campaign
            // level's opponent team, and collects the ability actions from those cards'
            // definitions.
            var held = SoccerCampaignsManager.Instance.Seasons.SelectMany(s => Enumerable.Range(0, s.GetNumOfMatches()).Select(i => (s.UniqueID.Value, s.GetSeasonMatch(i).UniqueID.Value)))
                .SelectMany(m => ((CampaignLevelSettings)SoccerCampaignsManager.Instance.GetCampaignLevelSettings(m.Item1, m.Item2)).OpponentTeam)
                .SelectMany(c => LeveledCardPresets.Instance.GetCardDefinition(c.CardID).SpecialAbilityAction.Select(a => a.Action));
            // None and Shoot are left out of the values that must be covered; every other enum
            // value has to appear at least once, and duplicates do no harm because Except works on
            // sets.
            var all = Enum.GetValues(typeof(SpecialAbilityAction)).Cast<SpecialAbilityAction>().Where(a => a != SpecialAbilityAction.None && a != SpecialAbilityAction.Shoot);
            Assert.Empty(all.Except(held));

            // Each opponent on the field casts its active ability on its second turn.
            PlayTurn();
            PlayTurn();
            // Only slots 0 to 3 are checked, and an ability with a cooldown above zero counts as
            // cast; the names are sorted so the comparison does not depend on slot order.
            var cast = Enumerable.Range(0, 4).Select(i => Card(Match.player2, i)).Where(c => c != null && c.ActiveAbility != null && c.ActiveAbility.Cooldown > 0);
            Assert.Equal(new[] { "DefenseStand", "Explosion", "SpeedDown", "SpeedUp" }, cast.Select(c => c.ActiveAbility.parentAbility.InfoAbility.Action.ToString()).OrderBy(a => a));
        }
    }

    /// <summary>The after-level window, opened as a match's end opens it.</summary>
    public class AfterLevelCrownsTests : EndTest
    {
        /// <summary>
        /// Every test in this class needs the managers scene, so the constructor loads it.
        /// </summary>
        public AfterLevelCrownsTests()
        {
            LoadManagers();
        }

        [Fact]
        public void AfterLevelWindowShowsTheCrownsOfTheResult()
        {
            GlobalData.StatsData.MatchesWonMultiplayer = 2;
            // With the wins set to 2, the league match opens, and eliminating the opponent's team
            // ends it, which opens the after-level window.
            OpenLevel(League());
            Match.TeamEliminated(Match.player2);
            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelWindow).WindowController;
            Assert.True(window.ScoreResults.CrownsLeft.gameObject.activeSelf);
            // The crown difference text starts with a plus sign, showing a gain.
            Assert.StartsWith("+", window.ScoreResults.CrownsDiffLeft.text);
        }
    }

    /// <summary>The campaign screen as the start builds it.</summary>
    public class CampaignHeaderTests : EngineTest
    {
        [Fact]
        public void CampaignScreenOpensWithItsCountryAndSeasonStars()
        {
            // This class derives from EngineTest rather than MatchTest, so the scenes are
            // registered and the managers scene is loaded here directly.
            Example.Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(Example.Scenes.Managers);
            Assert.True(Engine.RunUntil(() => GameCore.Instance != null && !PlayfabManager.Instance.IsLoading, 100));
            Assert.True(GameCore.ScreenMgr.ChangeScreen(ScreenIDs.CAMPAIGN_SCREEN));
            Assert.True(Engine.RunUntil(() => GameCore.ScreenMgr.CurrentScreenID == ScreenIDs.CAMPAIGN_SCREEN, 200));
            // One extra step after the screen change lets the scroll controller fill in its texts.
            Engine.Step();
            var scroll = UnityEngine.Object.FindObjectOfType<CampaignScrollController>();
            Assert.Equal("1", scroll.CountryDisplay.TextNumber.text);
            Assert.NotEqual("", scroll.CountryDisplay.TextCountryName.text);
            // The season star count starts at 0 out of the season's total.
            Assert.StartsWith("0/", scroll.SeasonRewardController.StarsText.text);
        }
    }
}
