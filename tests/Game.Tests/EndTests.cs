/*
 * Plays whole matches on a Level screen built in code and follows them through the after-level
 * windows to the main, album or campaign screen. EndTest registers the scenes and seeds Unity's
 * random generator so matches repeat. It can also wrap server cloud-script functions so that each
 * call lands in ServerCalls, and Dispose puts the wrapped entries back. A test loads the managers,
 * opens a level with OpenLevel, and ends the match by killing cards, eliminating a team or
 * surrendering. It then waits for windows and screen changes with WaitForWindow and ScreenAfter,
 * and uses NewRun to see which statistics were kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.LevelScreen.MatchAnimation;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using Assets.Scripts.Data.Offers;
using DorlaVia.Timer;
using Example;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Example.Inspector;
using GameCore = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>
    /// The game's managers as the start loads them, and a Level screen with a small match on it.
    /// </summary>
    public abstract class EndTest : EngineTest
    {
        /// <summary>
        /// The match on the open Level screen, set by OpenLevel.
        /// </summary>
        protected MatchManager Match;
        /// <summary>
        /// One entry per recorded cloud-script call: the name, a space, then the arguments
        /// serialized as JSON.
        /// </summary>
        protected readonly List<string> ServerCalls = new List<string>();

        /// <summary>
        /// The static Functions table of PlayFab.PlayFabServer, read through reflection. It maps a
        /// cloud-script name to the function that answers it, so changing an entry changes that
        /// script's answer until the entry is put back.
        /// </summary>
        private static readonly Dictionary<string, Func<string, object, object>> Functions = (Dictionary<string, Func<string, object, object>>)
            typeof(PlayFab.PlayFabServer).GetField("Functions", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        /// <summary>
        /// For each wrapped name, the function the table held before RecordCalls replaced it, or
        /// null when it held none; Dispose restores from this.
        /// </summary>
        private readonly Dictionary<string, Func<string, object, object>> _replaced = new Dictionary<string, Func<string, object, object>>();

        protected EndTest()
        {
            Scenes.RegisterAll();
            Engine.RegisterScene(ScreenIDs.LEVEL_SCREEN, BuildLevel);
            // A fixed seed makes the matches play out the same on every run.
            UnityEngine.Random.InitState(7);
        }

        /// <summary>Writes each call of these cloud scripts ("Name {parameters}") to ServerCalls.</summary>
        protected void RecordCalls(params string[] names)
        {
            foreach (var name in names)
            {
                Func<string, object, object> function;
                // A name missing from the table leaves function null; the wrapper then still
                // records the call and answers null.
                Functions.TryGetValue(name, out function);
                _replaced[name] = function;
                Functions[name] = (player, args) =>
                {
                    ServerCalls.Add(name + " " + JsonConvert.SerializeObject(args));
                    return function != null ? function(player, args) : null;
                };
            }
        }

        public override void Dispose()
        {
            foreach (var pair in _replaced)
            {
                // A name that had a function gets it back, and a name that only the wrapper added
                // is removed, so the static table ends as it was before the test.
                if (pair.Value != null) Functions[pair.Key] = pair.Value;
                else Functions.Remove(pair.Key);
            }
            base.Dispose();
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>The managers scene, signed in; the after-level window's chests (Tutorial) as the chests' data holds them.</summary>
        protected void LoadManagers()
        {
            // The scene loads asynchronously, so the test waits up to 30 frames for the game core
            // to exist and PlayFab loading to finish.
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => GameCore.Instance != null && !PlayfabManager.Instance.IsLoading, 30));
            // Makes sure a Tutorial chest exists for both the Undefined and the Worst grade,
            // creating one only where GetChest finds none.
            foreach (var grade in new[] { ChestSecondaryID.Undefined, ChestSecondaryID.Worst })
            {
                if (SoccerCurrency.SoccerInstance.GetChest(ChestID.Tutorial, grade) != null) continue;
                var chest = ScriptableObject.CreateInstance<Chest>();
                chest.ChestID = ChestID.Tutorial;
                chest.SecondaryID = grade;
                SoccerCurrency.SoccerInstance.Chests.Add(chest);
            }
        }

        protected static LevelCardSetup[] Team(params CardID[] cards)
        {
            // Each card is level 1 with its ability ignored; for example, Team(CardID.Horvath)
            // gives a single such setup.
            return cards.Select(c => new LevelCardSetup { CardID = c, Level = 1, IgnoreAbility = true }).ToArray();
        }

        protected static MultiplayerLevelSettings League()
        {
            // A one-card league match: Horvath for the player, Barnetta for the opponent.
            return new MultiplayerLevelSettings { PlayerTeam = Team(CardID.Horvath), OpponentTeam = Team(CardID.Barnetta), SeasonID = "League1", MatchID = "League1Arena" };
        }

        /// <summary>The Level screen with the match applied, started as the Level screen starts it.</summary>
        protected void OpenLevel(LevelSettings settings, bool tutorial = false)
        {
            // The player's cards are marked owned and the opponent is set up as the next opponent
            // before the screen changes, so both are in place when the Level screen starts.
            foreach (var card in settings.PlayerTeam) CardData.GetCachedCardData(card.CardID).Owned = true;
            MultiplayerData.NextOpponent = new OpponentData { PlayfabID = "opponent", Name = "Opponent", Type = OpponentType.Player, Cards = settings.OpponentTeam.ToList() };
            MultiplayerData.UseNextOpponent();
            ScreenAfter(ScreenIDs.LEVEL_SCREEN, () => GameCore.ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN));
            // The MatchManager exists only once BuildLevel has run for the new screen, so settings
            // are applied after the change.
            Match = Find<MatchManager>();
            Match.ApplySettings(settings);
            if (tutorial) Match.RunLevelTutorial();
            else Match.StartGame();
        }

        protected WindowDetail WaitForWindow(WindowID id, int frames = 300)
        {
            WindowDetail detail = null;
            // Takes the most recently opened window with this id; the assignment inside the
            // condition keeps what the last frame found.
            Assert.True(Engine.RunUntil(() => (detail = GameCore.WindowMgr.OpenedWindows.LastOrDefault(w => w.WindowId == id)) != null, frames));
            return detail;
        }

        /// <summary>
        /// The tap that continues from the after-level window; after the first league match it
        /// opens the starter offer first, whose close goes on to the main screen.
        /// </summary>
        protected void ContinuePastTheOffer(Func<bool> tap)
        {
            // The offer window has to be open one frame after the tap, and closing it has to bring
            // up the main screen.
            Assert.True(tap());
            var offer = (SpecialOfferWindowController)WaitForWindow(WindowID.SpecialOfferWindow, 1).WindowController;
            ScreenAfter(ScreenIDs.MAIN_SCREEN, offer.CloseButton.Click);
        }

        /// <summary>Does the action, then runs frames until it has brought the screen up.</summary>
        protected static void ScreenAfter(string screen, Func<bool> action, int frames = 200)
        {
            string changed = null;
            Action<string> listener = s => changed = s;
            // The listener is added before the action, so a screen change the action makes at once
            // is still seen.
            GameCore.ScreenMgr.OnScreenChangedSignal.AddListener(listener);
            Assert.True(action());
            Assert.True(Engine.RunUntil(() => changed == screen, frames));
            GameCore.ScreenMgr.OnScreenChangedSignal.RemoveListener(listener);
        }

        /// <summary>The Level screen: both teams with their slots and cards, the ball and the match's buttons.</summary>
        private static void BuildLevel()
        {
            // The root stays inactive while components and references are attached, so their Awake
            // and OnEnable run only when it is activated with everything in place.
            var root = new GameObject("ScreenController");
            root.SetActive(false);
            var anims = ScriptableObject.CreateInstance<MatchCardAnimConfig>();
            // All four card animations share one ease-in-out curve of 0.3 seconds.
            anims.BallKick = anims.BallBounceToNextPlayer = anims.DefenderFlyCatch = anims.DefenderReturnToSlot =
                new MatchCardAnim { Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), Duration = 0.3f };
            Make<MatchManager>("MatchManager", m =>
            {
                m.player1 = Scenes.Team("PlayerTeam", m.transform, -1f, false, anims);
                m.player2 = Scenes.Team("OpponentTeam", m.transform, 1f, true, anims);
                m.Ball = Make<BallController>("Ball", null, m.transform);
                m.WinnerTable = Make<WinnerTableActivator>("WinnerTable", null, m.transform);
                m.Fireworks = Make<FireworksInstantiator>("Fireworks", null, m.transform);
                m.Fireworks.FireworksPrefab = new GameObject("FireworksPrefab");
                m.AIToggleButton = Make<ToggleButton>("Autoplay", null, m.transform);
                m.TutorialPrefabLocation = "Tutorial/MatchTutorial";
            }, root.transform);
            // The screen controller is added after the MatchManager is under the root, just before
            // activation.
            root.AddComponent<BaseScreenController>();
            root.SetActive(true);
        }
    }

    public class EndTests : EndTest
    {
        public EndTests()
        {
            // Every test here starts signed in, with these four cloud scripts recorded.
            LoadManagers();
            RecordCalls("TmpMatchResult", "onMatchFinished", "AddChestToPlayer", "AfterMatchDailyQuestUpdate");
        }

        [Fact]
        public void LeagueWinSendsItsResultSavesStatisticsAndGivesTheRewardAndAChest()
        {
            // Two earlier wins make the saved count 3 after this one. With the doubled multiplier
            // the window shows rewards of 100, twice the 50 a win gives in
            // NoChestIsAddedWhenEverySlotHoldsOne.
            GlobalData.StatsData.MatchesWonMultiplayer = 2;
            GlobalData.ApplicationData.CoinsMultiplier = 2;
            OpenLevel(League());
            // Emptying and killing the opponent's only card ends the match as a win with one
            // opponent card lost.
            Match.player2.ActiveCardsSlots[0].SetSlot(CardID.Undefined, 0);
            Match.player2.CardKilled(0);

            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelWindow).WindowController;
            Engine.Step();
            Assert.Contains(ServerCalls, c => c.StartsWith("TmpMatchResult") && c.Contains("\"OpponentLostCards\":1") && c.Contains("\"Won\":true"));
            Assert.Contains(ServerCalls, c => c.StartsWith("AddChestToPlayer {\"SlotId\":\"Slot1\",\"ChestId\":\"Tutorial\""));
            Assert.Contains("After-level window: AfterLevel/Victory, rewards 100, cards 0, a chest", Debug.Lines);
            // No coins arrive when the window opens; they come after the chest button is clicked.
            Assert.Equal(0, Currency.Instance.Coins);

            Assert.True(Engine.RunUntil(() => window.RewardsDisplay.ChestButton.Click(), 10));
            Assert.True(Engine.RunUntil(() => Currency.Instance.Coins == 100, 10));
            Assert.True(Engine.RunUntil(() => window.NextButton.gameObject.activeInHierarchy, 100));
            ContinuePastTheOffer(window.NextButton.Click);
            Assert.Contains(ServerCalls, c => c.StartsWith("AfterMatchDailyQuestUpdate"));

            // After NewRun the saved statistics show the win: 3 won, 1 played and 1 skull.
            NewRun();
            Assert.Equal(3, GlobalData.StatsData.MatchesWonMultiplayer);
            Assert.Equal(1, GlobalData.StatsData.MatchesPlayedMultiplayer);
            Assert.Equal(1, GlobalData.StatsData.ChestSkulls);
        }

        [Fact]
        public void LeagueLossSendsItsResultAndSavesStatisticsWithoutRewardsAndPlayersOpensTheAlbum()
        {
            OpenLevel(League());
            Match.Surrender();

            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelWindow).WindowController;
            Assert.Contains(ServerCalls, c => c.StartsWith("TmpMatchResult") && c.Contains("\"Won\":false"));
            Assert.Equal("AfterLevel/Defeat", window.TitleLocalize.Term);
            Assert.False(window.RewardsDisplay.gameObject.activeSelf);
            Assert.True(window.DefeaRewardDisplay.activeSelf);
            Assert.True(Match.WinnerTable.RedTable.activeSelf);
            // The album screen is registered for this test alone, as a bare screen controller.
            Engine.RegisterScene(ScreenIDs.ALBUM_SCREEN, () => Make<BaseScreenController>("ScreenController"));
            Assert.True(Engine.RunUntil(() => window.NextButton.gameObject.activeSelf, 10));
            ScreenAfter(ScreenIDs.ALBUM_SCREEN, window.AlbumBtn.Click);
            // A loss neither adds a chest nor updates daily quests, and gives no coins.
            Assert.DoesNotContain(ServerCalls, c => c.StartsWith("AddChestToPlayer") || c.StartsWith("AfterMatchDailyQuestUpdate"));
            Assert.Equal(0, Currency.Instance.Coins);

            NewRun();
            Assert.Equal(1, GlobalData.StatsData.MatchesLostMultiplayer);
            Assert.Equal(0, GlobalData.StatsData.ChestSkulls);
        }

        [Fact]
        public void ADrawnLeagueMatchShowsTheDrawTitle()
        {
            OpenLevel(League());
            // Right after start with nothing played the result is Draw, so the window is opened
            // directly with the match as its argument.
            Assert.Equal(MatchManager.Result.Draw, Match.BattleResult);
            var window = (AfterLevelController)GameCore.WindowMgr.OpenWindow(WindowID.AfterLevelWindow, null, Match).WindowController;
            Assert.Equal("AfterLevel/Draw", window.TitleLocalize.Term);
        }

        [Fact]
        public void NoChestIsAddedWhenEverySlotHoldsOne()
        {
            // Every slot holds a chest before the match, so the win shows the no-free-slot notice
            // and gives 50 coins without a chest call to the server.
            GlobalData.StatsData.MatchesWonMultiplayer = 4;
            GlobalData.TruhlyData.Truhly.ForEach(t => t.ChestID = ChestID.Tutorial);
            OpenLevel(League());
            Match.TeamEliminated(Match.player2);

            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelWindow).WindowController;
            Assert.True(window.RewardsDisplay.NoFreeSlotInfo.activeSelf);
            Assert.True(Engine.RunUntil(() => Currency.Instance.Coins == 50, 10));
            Assert.DoesNotContain(ServerCalls, c => c.StartsWith("AddChestToPlayer"));
        }

        [Fact]
        public void CampaignLossOffersARevivalAndTheRevivedMatchGoesOn()
        {
            OpenLevel(new CampaignLevelSettings { PlayerTeam = Team(CardID.Horvath), OpponentTeam = Team(CardID.Barnetta), SeasonID = "Season1", MatchID = "CampMatch1" });
            // Losing the player's only card in a campaign match stops the game and opens the
            // revival offer.
            Match.player1.ActiveCardsSlots[0].SetSlot(CardID.Undefined, 0);
            Match.player1.CardKilled(0);
            Assert.False(Match.RunningGame);

            var revive = (ReviveOfferWindowController)WaitForWindow(WindowID.ReviveOffer, 30).WindowController;
            // Watching the video closes every window and restarts the game with Horvath back in
            // slot 0; the next-turn click must then start a turn.
            Assert.True(revive.VideoButton.Click());
            Assert.Empty(GameCore.WindowMgr.OpenedWindows);
            Assert.True(Match.RunningGame);
            Assert.Equal(CardID.Horvath, Match.player1.ActiveCardsSlots[0].AttachedCard.MatchCard.card);
            bool turn = false;
            Match.OnTurnStart.AddListener(() => turn = true);
            Assert.True(Engine.RunUntil(() => Match.NextTurn.Click(), 10));
            Assert.True(turn);

            // A surrender after the revival opens no second offer. onMatchFinished is sent with
            // season Season1, match index 0 and Won false, and the campaign loss is counted.
            Match.Surrender();
            Engine.RunFrames(60);
            Assert.DoesNotContain(GameCore.WindowMgr.OpenedWindows, w => w.WindowId == WindowID.ReviveOffer);
            Assert.Contains(ServerCalls, c => c.StartsWith("onMatchFinished {\"SeasonId\":\"Season1\",\"MatchIndex\":0") && c.Contains("\"Won\":false"));
            Assert.Equal(1, GlobalData.StatsData.MatchesLostCampaign);
        }

        [Fact]
        public void CampaignMatchEndRecordsItsStars()
        {
            OpenLevel(new CampaignLevelSettings { PlayerTeam = Team(CardID.Horvath), OpponentTeam = Team(CardID.Barnetta), SeasonID = "Season1", MatchID = "CampMatch1" });
            var played = SoccerCampaignsManager.Instance.GetSeasonMatch("Season1", "CampMatch1");
            Assert.Equal(0, played.GetNumberOfUnlockedStars());
            Match.TeamEliminated(Match.player2);
            // The stars are written some frames after the win, so the test waits up to 300 frames
            // for at least one.
            Assert.True(Engine.RunUntil(() => played.GetNumberOfUnlockedStars() >= 1, 300));
        }

        [Fact]
        public void CampaignResultShowsNeitherCrownsNorTokens()
        {
            OpenLevel(new CampaignLevelSettings { PlayerTeam = Team(CardID.Horvath), OpponentTeam = Team(CardID.Barnetta), SeasonID = "Season1", MatchID = "CampMatch1" });
            Match.TeamEliminated(Match.player2);
            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelCampaign).WindowController;
            Assert.False(window.CrownsLeft.activeSelf || window.CrownsRight.activeSelf || window.TokensLeft.activeSelf || window.TokensRight.activeSelf);
        }

        [Fact]
        public void FirstMatchRunsTheTutorialAndSavesItsFlag()
        {
            // With the tutorial flag set the match runs its tutorial instead of StartGame, and the
            // next-turn button stays hidden until the tutorial shows it with its arrow on it.
            OpenLevel(League(), true);
            Assert.False(Match.NextTurn.gameObject.activeSelf);
            var tutorial = (TutorialMainWindow)WaitForWindow(WindowID.TutorialMainWindow, 200).WindowController;
            Assert.Same(Match.NextTurn.transform, tutorial.TutorialArrow.transform.parent);
            Assert.True(Engine.RunUntil(() => tutorial.TutorialHole.gameObject.activeSelf && Match.NextTurn.gameObject.activeSelf, 200));
            // Tapping the tutorial hole sets GameTutorial1Played, and the NewRun at the end shows
            // the flag was saved.
            Assert.True(tutorial.TutorialHole.Click());
            Assert.True(GlobalData.HintsData.GameTutorial1Played);

            Match.TeamEliminated(Match.player2);
            var window = (AfterLevelController)WaitForWindow(WindowID.AfterLevelWindow).WindowController;
            Assert.True(Match.PauseButton.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => window.RewardsDisplay.ChestButton.Click(), 10));
            // After the chest is claimed, a second tutorial window points at the Next button, and
            // tapping its hole is what continues.
            tutorial = (TutorialMainWindow)WaitForWindow(WindowID.TutorialMainWindow, 30).WindowController;
            Assert.Same(window.NextButton.transform, tutorial.TutorialArrow.transform.parent);
            ContinuePastTheOffer(tutorial.TutorialHole.Click);

            NewRun();
            Assert.True(GlobalData.HintsData.GameTutorial1Played);
        }

        [Fact]
        public void AutomatedPlayerStartsCampaignMatchesPlaysAndContinues()
        {
            // AIUIPlayer comes from the managers scene. With AI on, it presses ButtonStartMatch on
            // the campaign screen and leaves no window open, within 3 frames.
            var player = Find<AIUIPlayer>();
            bool started = false;
            Engine.RegisterScene(ScreenIDs.CAMPAIGN_SCREEN, () =>
            {
                Make<BaseScreenController>("ScreenController");
                Make<Button>("ButtonStartMatch").onClick.AddListener(() => started = true);
            });
            ScreenAfter(ScreenIDs.CAMPAIGN_SCREEN, () => GameCore.ScreenMgr.ChangeScreen(ScreenIDs.CAMPAIGN_SCREEN));
            GameCore.WindowMgr.OpenWindow(WindowID.ReviveOffer);
            Engine.RunFrames(2);
            Assert.False(started);
            player.AI = true;
            Assert.True(Engine.RunUntil(() => started, 3));
            Assert.Empty(GameCore.WindowMgr.OpenedWindows);

            player.AI = false;
            GlobalData.StatsData.MatchesPlayedMultiplayer = 5;
            OpenLevel(League());
            player.AI = true;
            // In a match the player switches autoplay on and time runs ten times faster. The
            // player then reaches the main screen within 3000 frames; the action given to
            // ScreenAfter does nothing and only starts the wait.
            Assert.True(Engine.RunUntil(() => Match.AIToggleButton.Toggled, 5));
            Assert.Equal(10f, Time.timeScale);
            ScreenAfter(ScreenIDs.MAIN_SCREEN, () => true, 3000);
            Assert.Contains(ServerCalls, c => c.StartsWith("TmpMatchResult"));

            // With stopAfterMatch set, the player turns AI off on reaching the campaign screen, so
            // the match there is not started.
            player.stopAfterMatch = true;
            started = false;
            ScreenAfter(ScreenIDs.CAMPAIGN_SCREEN, () => GameCore.ScreenMgr.ChangeScreen(ScreenIDs.CAMPAIGN_SCREEN));
            Engine.Step();
            Assert.False(player.AI);
            Assert.False(started);
        }
    }
}
