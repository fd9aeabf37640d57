/*
 * Tests the launch from the Boot scene through loading, sign-in and first start to the first
 * screen, and the checks on starting league, tutorial and tournament matches. Boot registers all
 * scenes but builds the level screen as a ScreenProbe, which records the parameters the game
 * prepares it with. The tests can therefore read the match settings without playing a match.
 * RunUntilScreen waits up to 600 frames for the screen manager to exist and report the given
 * screen. The second test calls NewRun and boots again to observe a second launch on the same
 * data.
 */
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.Scripts.Core.Loader;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Assets.Scripts.Playfab.Data;

namespace Game.Tests
{
    /// <summary>The start as a player launches it: boot, sign-in, first start, the first screen and the league match.</summary>
    public class StartTests : EngineTest
    {
        /// <summary>Stands for a screen and keeps what it was prepared with.</summary>
        private class ScreenProbe : BaseScreenController
        {
            /// <summary>
            /// Holds the parameter list from the latest PrepareScreen call, and is null until the
            /// screen has been prepared.
            /// </summary>
            public object[] Params;
            public override void PrepareScreen(object[] paramList) { Params = paramList; }
        }

        /// <summary>
        /// Set each time the level screen is created, so it always points to the newest probe.
        /// </summary>
        private ScreenProbe _level;

        private void Boot()
        {
            Scenes.RegisterAll();
            // This is registered after RegisterAll, so the level screen is created as a probe
            // named Level.
            Engine.RegisterScene(ScreenIDs.LEVEL_SCREEN, () => _level = new GameObject("Level").AddComponent<ScreenProbe>());
            SceneManager.LoadSceneAsync(Scenes.Boot);
        }

        private bool RunUntilScreen(string screen)
        {
            return Engine.RunUntil(() => Assets.Scripts.Core.Game.Instance != null && Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == screen, 600);
        }

        [Fact]
        public void BootLoadsBehindTheLoaderAndOpensTheLeagueMatchAfterSignIn()
        {
            Boot();
            bool sessionBeforeSignIn = false;
            float lastProgress = 0f;
            // Each frame records the loader's fill amount and whether the session scene was loaded
            // while sign-in was still running.
            Assert.True(Engine.RunUntil(() =>
            {
                var loader = Object.FindObjectOfType<LoaderDisplay>();
                if (loader != null) lastProgress = loader.ImageLoading.fillAmount;
                sessionBeforeSignIn |= SceneManager.GetSceneByName(Scenes.Session).isLoaded && PlayfabManager.Instance.IsLoading;
                return Assets.Scripts.Core.Game.Instance != null && Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN;
            }, 600));
            // The session scene must never be loaded during sign-in, and the loader's last seen
            // fill is 1 to two decimal places.
            Assert.False(sessionBeforeSignIn);
            Assert.Equal(1f, lastProgress, 2);
            Assert.Contains(Debug.Lines, l => l.StartsWith("PlayFab: signed in"));
            // A few frames later, the loader and boot scenes are unloaded.
            Engine.RunFrames(5);
            Assert.False(SceneManager.GetSceneByName(Scenes.Loader).isLoaded);
            Assert.False(SceneManager.GetSceneByName(Scenes.Boot).isLoaded);

            // Single enforces that the level screen was prepared with exactly one parameter.
            var settings = (MultiplayerLevelSettings)_level.Params.Single();
            Assert.Equal("League1", settings.SeasonID);
            Assert.Equal("League1Arena", settings.MatchID);
            Assert.Equal(CardID.Barnetta, settings.PlayerTeam.Single().CardID);
            Assert.Equal(CardID.Barnetta, settings.OpponentTeam.Single().CardID);
            Assert.Equal(PlayerControlType.Channel1, settings.PlayerControlType);
            Assert.Equal(PlayerControlType.AI, settings.OpponentControlType);
            Assert.False(settings.IsTournament || settings.IsTutorial);
        }

        [Fact]
        public void FirstStartGivesTheStarterCardOnceAndTheSecondRunOpensTheMainScreen()
        {
            Boot();
            Assert.True(RunUntilScreen(ScreenIDs.LEVEL_SCREEN));
            // The first start counts one app open, adds the starter card exactly once and makes it
            // the attacker.
            Assert.Equal(1, GlobalData.ApplicationData.AppOpenCount);
            Assert.Single(Debug.Lines, l => l == "Cards: Barnetta x1 added");
            Assert.Equal(CardID.Barnetta, GlobalData.CampaignGlobalData.AttackerEnumID);
            // With one win saved, the next launch opens the main screen instead of the league
            // match.
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            GlobalData.StatsDS.Save();

            NewRun();
            Boot();
            Assert.True(RunUntilScreen(ScreenIDs.MAIN_SCREEN));
            Assert.Equal(2, GlobalData.ApplicationData.AppOpenCount);
            // The second launch adds no cards, so Barnetta is still owned once and is the current
            // card.
            Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Cards:"));
            Assert.Equal(1, GlobalData.LeveledCardsData.Cards[CardID.Barnetta].Data.NumOfCardsOwned);
            Assert.Equal(CardID.Barnetta, GlobalData.CampaignGlobalData.CurrentLeveledCardID);
        }

        [Fact]
        public void TutorialAndTournamentMatchesAreFlagged()
        {
            Boot();
            Assert.True(RunUntilScreen(ScreenIDs.LEVEL_SCREEN));
            var leagues = MultiplayerLeaguesManager.Instance;
            Engine.RunFrames(60);

            // The test waits for a probe prepared as a tutorial. In it every card ignores its
            // ability, and the opponents are Horvath then Moreau.
            Assert.True(leagues.StartTutorialMatch());
            Assert.True(Engine.RunUntil(() => _level != null && _level.Params != null && ((LevelSettings)_level.Params[0]).IsTutorial, 300));
            var tutorial = (LevelSettings)_level.Params[0];
            Assert.True(tutorial.PlayerTeam.Concat(tutorial.OpponentTeam).All(c => c.IgnoreAbility));
            Assert.Equal(new[] { CardID.Horvath, CardID.Moreau }, tutorial.OpponentTeam.Select(c => c.CardID));
            Engine.RunFrames(60);

            // The tournament match is started with an opponent set in
            // MultiplayerData.NextOpponent: one Santos card at level 2.
            MultiplayerData.NextOpponent = new OpponentData { Name = "Rival", Cards = new System.Collections.Generic.List<LevelCardSetup> { new LevelCardSetup { CardID = CardID.Santos, Level = 2 } } };
            Assert.True(leagues.StartTournamentMatch());
            Assert.True(Engine.RunUntil(() => _level != null && _level.Params != null && ((LevelSettings)_level.Params[0]).IsTournament, 300));
        }

        [Fact]
        public void ALeagueMatchNeedsAnOpponentWithCardsAndAnUnlockedArena()
        {
            // Only the managers scene is loaded here, with no sign-in and no opponent set.
            Scenes.RegisterAll();
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName(Scenes.Managers).isLoaded, 20));
            var leagues = MultiplayerLeaguesManager.Instance;

            // With no opponent, StartMatch throws a NullReferenceException, and the log mentions
            // CurrentOpponent == null.
            Assert.Throws<System.NullReferenceException>(() => leagues.StartMatch());
            Assert.Contains(Debug.Lines, l => l.Contains("CurrentOpponent == null"));

            MultiplayerData.NextOpponent = new OpponentData { Name = "Empty", Cards = new System.Collections.Generic.List<LevelCardSetup>() };
            // An opponent with an empty card list is refused with false instead of an exception.
            Assert.False(leagues.StartMatch());
            Assert.Contains(Debug.Lines, l => l.Contains("Loaded opponent with no cards!"));

            // Unknown league and arena ids return false. The first league covers 99 crowns, index
            // 1 starts at 100, 50 crowns gives season 0, and League2Arena starts locked.
            Assert.False(leagues.StartMatch("NoLeague", "NoArena"));
            Assert.Equal(0, leagues.GetLeagueIndexByCrowns(99));
            Assert.Equal(1, leagues.GetLeagueIndexByCrowns(100));
            Assert.Equal(0, leagues.GetUserLastUnlockedSeason(50));
            Assert.True(leagues.GetMultiplayerLeague("League2").GetSeasonMatch("League2Arena").IsLocked);
        }

        [Fact]
        public void TeamQualityComesFromTheCardsLevelStats()
        {
            Boot();
            Assert.True(RunUntilScreen(ScreenIDs.LEVEL_SCREEN));
            var barnetta = LeveledCardPresets.Instance.GetCardDefinition(CardID.Barnetta);
            var stats = CardUpgradeConstants.GetFighterLevelStats(CardID.Barnetta, 1);
            float min, max;
            // With one card, quality is its level 1 Damage times NumOfAttack times Health plus
            // Armor, and min equals max.
            LeveledCardPresets.Instance.GetPlayerTeamQuality(out min, out max);
            Assert.Equal(stats.Damage * barnetta.NumOfAttack * (stats.Health + barnetta.Armor), max);
            Assert.Equal(max, min);

            // Adding Kowalski as midfielder raises the maximum by more than a three-target splash
            // computed without healing would give.
            CardUtils.AddCards(CardID.Kowalski, 1, true);
            GlobalData.CampaignGlobalData.MidfielderEnumID = CardID.Kowalski;
            var kowalski = LeveledCardPresets.Instance.GetCardDefinition(CardID.Kowalski);
            var kStats = CardUpgradeConstants.GetFighterLevelStats(CardID.Kowalski, 1);
            float splashWithoutHeal = kStats.Damage * kowalski.NumOfAttack * 3 * (kStats.Health + kowalski.Armor);
            float both, unused;
            LeveledCardPresets.Instance.GetPlayerTeamQuality(out unused, out both);
            Assert.True(both - max > splashWithoutHeal);
            // The two owned cards are Barnetta and Kowalski.
            Assert.Equal(2, LeveledCardPresets.Instance.GetNumOfOwnedCards());
        }
    }
}
