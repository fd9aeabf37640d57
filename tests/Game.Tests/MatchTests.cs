/*
 * Plays league matches on the Level screen frame by frame and checks the game rules they show,
 * from attack order and armour through target choice, status effects and speed bursts to potions
 * and surrender. The abstract base turns off automatic match play and seeds Unity's random
 * generator, so turns advance only when a test taps and the damage numbers repeat from run to run.
 * Starting a match loads the managers scene once, queues the opponent, and opens a league match
 * with the given teams; a played turn is a tap on Next turn followed by frames until the button is
 * live again. Tests change card stats between turns through the team's slots, then read the
 * results. Dispose turns automatic play back on for later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GameCore = Assets.Scripts.Core.Game;
using Requirement = Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem.StarRequirement.Requirement;

namespace Game.Tests
{
    /// <summary>
    /// A league match on the Level screen as the start builds it, played by the tests' own taps.
    /// </summary>
    public abstract class MatchTest : EngineTest
    {
        /// <summary>
        /// Holds the running MatchManager, set by StartMatch or by tests that start a match another
        /// way; it is null until then.
        /// </summary>
        protected MatchManager Match;

        protected MatchTest()
        {
            // With PlayMatches off the match never plays itself, and the fixed seed 7 makes random
            // choices repeat, which the exact health values asserted below depend on.
            Scenes.PlayMatches = false;
            Scenes.RegisterAll();
            UnityEngine.Random.InitState(7);
        }

        public override void Dispose()
        {
            // Restored before the base dispose, so a later test starts with automatic play on.
            Scenes.PlayMatches = true;
            base.Dispose();
        }

        /// <summary>Level 1 cards with their abilities left out.</summary>
        protected static LevelCardSetup[] Team(params CardID[] cards)
        {
            // IgnoreAbility keeps abilities out, so card stats alone decide the numbers the tests
            // expect.
            return cards.Select(c => new LevelCardSetup { CardID = c, Level = 1, IgnoreAbility = true }).ToArray();
        }

        /// <summary>The managers scene, with the card catalogue and the leagues.</summary>
        protected void LoadManagers()
        {
            // Waits at most 20 frames for the game core to exist, and the returned bool is
            // asserted, so a slow load fails the test instead of hanging it.
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => GameCore.Instance != null, 20));
        }

        /// <summary>Opens the Level screen with a league match of these teams, as StartMatch does.</summary>
        protected void StartMatch(LevelCardSetup[] player, LevelCardSetup[] opponent, int won = 1)
        {
            // The managers scene is loaded only if the game core is missing, so a second
            // StartMatch in the same test reuses it.
            if (GameCore.Instance == null)
            {
                LoadManagers();
            }
            // The won count is stored before the screen opens; EliminatedTeamEndsTheMatch expects
            // it to rise from the default 1 to 2 on a victory.
            GlobalData.StatsData.MatchesWonMultiplayer = won;
            foreach (var card in player)
            {
                // Player cards are marked owned in the card cache before the match reads them.
                CardData.GetCachedCardData(card.CardID).Owned = true;
            }
            // The opponent is queued and then taken as the next opponent, and the same teams go
            // into the level settings for League1Arena.
            MultiplayerData.NextOpponent = new OpponentData { PlayfabID = "opponent", Name = "Opponent", Type = OpponentType.Player, Cards = opponent.ToList() };
            MultiplayerData.UseNextOpponent();

            Assert.True(GameCore.ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, new MultiplayerLevelSettings { PlayerTeam = player, OpponentTeam = opponent, SeasonID = "League1", MatchID = "League1Arena" }));
            Assert.True(Engine.RunUntil(() => (Match = UnityEngine.Object.FindObjectOfType<MatchManager>()) != null && Match.RunningGame, 300));
        }

        /// <summary>The player's tap on Next turn, then frames until the turn is over.</summary>
        protected void PlayTurn()
        {
            Assert.True(Match.NextTurn.Click());
            // Waits up to 500 frames of 0.1 s for Next turn to become tappable or for the match to
            // end, since a turn that ends the match never re-enables the button.
            Assert.True(Engine.RunUntil(() => Match.NextTurn.interactable || !Match.RunningGame, 500, 0.1f));
        }

        protected static MatchStatsCard Card(LevelTeamController team, int slot)
        {
            // Returns null for an empty slot, which the tests use to check that a card has died.
            return team.ActiveCardsSlots[slot].Occupied ? team.ActiveCardsSlots[slot].AttachedCard.MatchCard : null;
        }

        protected static MatchCardController Controller(LevelTeamController team, int slot)
        {
            return team.GetActiveCardController(slot);
        }
    }

    public class MatchTests : MatchTest
    {
        [Fact]
        public void FasterCardAttacksFirstAndDamageGoesThroughArmour()
        {
            StartMatch(Team(CardID.Horvath), Team(CardID.Barnetta));
            var horvath = Card(Match.player1, 0);
            var barnetta = Card(Match.player2, 0);
            var attacks = new List<string>();
            // Each listener records the attacker's health just before it attacks, giving both the
            // attack order and the health at that moment.
            horvath.SignalBeforeAttack.AddListener(() => attacks.Add("Horvath " + horvath.Health));
            barnetta.SignalBeforeAttack.AddListener(() => attacks.Add("Barnetta " + barnetta.Health));

            Assert.False(Match.AIToggleButton.gameObject.activeSelf);
            PlayTurn();

            // The opponent's card attacks first at its full 40, then the player's card at 51: 60 -
            // (12 - 3) = 51 is a hit of 12 against armour 3, and 40 - 6 = 34 is the return hit.
            Assert.Equal(new[] { "Barnetta 40", "Horvath 51" }, attacks);
            Assert.Equal(60 - (12 - 3), horvath.Health);
            Assert.Equal(40 - 6, barnetta.Health);
            Assert.Equal("51", Controller(Match.player1, 0).View.Health.ValueText.text);

            // A hit is at least 1 through armour, and a shield caps it.
            horvath.Armor = 20;
            // Armour 20 is above the 12 hit, yet the player's card still loses 1 (51 to 50);
            // shield 2 caps the return hit at 2, so 34 drops to 32.
            barnetta.Shield = 2;
            PlayTurn();
            Assert.Equal(50, horvath.Health);
            Assert.Equal(32, barnetta.Health);
        }

        [Fact]
        public void KilledCardIsReplacedFromTheStack()
        {
            StartMatch(Team(CardID.Barnetta, CardID.Kowalski, CardID.Moreau, CardID.Okafor, CardID.Ferreira),
                Team(CardID.Lindqvist, CardID.Kowalski, CardID.Moreau, CardID.Okafor, CardID.Barnetta));
            // The opponent's slot 0 card and the player's slot 3 card are set to 1 health so both
            // die this turn.
            Card(Match.player2, 0).Health = 1;
            Card(Match.player1, 3).Health = 1;

            PlayTurn();

            // The opponent's AI closes the gap and brings its stack card in at the end.
            Assert.Equal(new[] { CardID.Kowalski, CardID.Moreau, CardID.Okafor, CardID.Barnetta }, Enumerable.Range(0, 4).Select(i => Card(Match.player2, i).card));
            // An empty stack and exactly one lost card show the stack card moved up into the field
            // rather than a new card being drawn.
            Assert.Equal(0, Match.player2.NumStackCards());
            Assert.Equal(1, Match.player2.NumLostCards());

            // The player brings its own stack card in with a tap, while it chooses its next turn.
            Assert.Equal(3, Match.player1.NumActiveCards());
            // While a player slot is free, the stack card's selector is shown, and one tap on the
            // card fills slot 3.
            Assert.True(Match.player1.StackCardsSlots[0].AttachedCard.View.Selector.activeSelf);
            Assert.True(Match.player1.StackCardsSlots[0].AttachedCard.View.Button.Click());
            Assert.Equal(CardID.Ferreira, Card(Match.player1, 3).card);
            Assert.Equal(0, Match.player1.NumStackCards());
            Assert.False(Match.player1.StackCardsSlots[0].Occupied);

            // A locked slot takes no card, and the card stays where it was.
            Match.player1.StackCardsSlots[0].Lock(true);
            // A move into a locked slot is refused, so the card stays in active slot 3.
            Match.player1.ActiveCardsSlots[3].MoveCardTo(Match.player1.StackCardsSlots[0]);
            Assert.Equal(CardID.Ferreira, Card(Match.player1, 3).card);
        }

        [Fact]
        public void CardAddedInTheMatchReportsItsDeath()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            // The added card goes into slot 1; poison 100 kills it during the next turn, and the
            // team update signal must fire exactly once for that death.
            Assert.True(Match.player1.AddNewCardToActive(Team(CardID.Kowalski)[0]));
            int updates = 0;
            Match.player1.UpdateActiveTeam.AddListener(() => updates++);
            Card(Match.player1, 1).Poison = 100;

            PlayTurn();
            Assert.Null(Card(Match.player1, 1));
            Assert.Equal(1, updates);
        }

        [Fact]
        public void EliminatedTeamEndsTheMatch()
        {
            var results = new List<bool>();
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            // OnEndBattle passes a bool, which is expected to be true for this win.
            Match.OnEndBattle.AddListener(results.Add);
            // Health 5 lets the player's first hit end the match within one turn.
            Card(Match.player2, 0).Health = 5;

            PlayTurn();
            Assert.False(Match.RunningGame);
            Assert.True(Engine.RunUntil(() => results.Count > 0, 100, 0.1f));
            // Forty more frames let the end sequence finish before the stats are read.
            Engine.RunFrames(40, 0.1f);

            Assert.Equal(new[] { true }, results);
            Assert.Equal(MatchManager.Result.Victory, Match.BattleResult);
            // Wins go from 1, set by StartMatch, to 2, and one match played and one chest skull
            // are recorded.
            Assert.Equal(2, GlobalData.StatsData.MatchesWonMultiplayer);
            Assert.Equal(1, GlobalData.StatsData.MatchesPlayedMultiplayer);
            Assert.Equal(1, GlobalData.StatsData.ChestSkulls);
            Assert.False(Match.NextTurn.interactable);
            // Debug.Lines holds the captured log, and no line in it may start with Exception.
            Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void SwitchesSwapNeighboursUntilNoneAreLeft()
        {
            // With three cards on each side only the switches for slots 1-2 and 2-3 show; the 3-4
            // switch stays hidden.
            StartMatch(Team(CardID.Horvath, CardID.Kowalski, CardID.Moreau), Team(CardID.Barnetta, CardID.Lindqvist, CardID.Okafor));
            var switches = UnityEngine.Object.FindObjectOfType<SwitchControlls>();
            Assert.True(switches.Switch12.gameObject.activeSelf);
            Assert.False(switches.Switch34.gameObject.activeSelf);

            // Swapping 1-2, then 2-3, then 1-2 turns the order A,B,C into B,A,C, then B,C,A, then
            // C,B,A.
            foreach (var button in new[] { switches.Switch12, switches.Switch23, switches.Switch12 })
            {
                Assert.True(button.Click());
                Engine.RunFrames(3, 0.1f);
            }
            Assert.Equal(new[] { CardID.Moreau, CardID.Kowalski, CardID.Horvath }, Enumerable.Range(0, 3).Select(i => Card(Match.player1, i).card));
            // After three swaps none are left: the counter shows + and the shadow covers the
            // button.
            Assert.Equal("+", switches.Switch12Num.text);
            Assert.True(switches.Shadow12.activeSelf);

            // With none left a tap asks for more from the switch offer and swaps nothing.
            Assert.True(switches.Switch12.Click());
            Assert.Equal(CardID.Moreau, Card(Match.player1, 0).card);
            // The switch offer counts as requested if its window has focus or its name appears in
            // the log.
            Assert.True(GameCore.WindowMgr.FocusWindowDetail?.WindowId == WindowID.SwitchOfferWindow || Debug.Lines.Any(l => l.Contains("[SwitchOfferWindow]")));
        }

        [Fact]
        public void AutoplayPlaysTheLeagueMatchToItsEnd()
        {
            // Automatic play is turned on for this test only, since Dispose sets it back to true
            // in any case.
            Scenes.PlayMatches = true;
            LoadManagers();
            // Unlike StartMatch, this also sets six played matches, and with these stats the
            // autoplay toggle is shown.
            GlobalData.StatsData.MatchesPlayedMultiplayer = 6;
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            var team = GlobalData.CampaignGlobalData;
            team.AttackerEnumID = CardID.Barnetta;
            team.DefenderEnumID = CardID.Horvath;
            team.MidfielderEnumID = CardID.Kowalski;
            team.GoalKeeperEnumID = CardID.Lindqvist;
            team.AltDefenderEnumID = CardID.Santos;
            // Each card of the chosen team is added once, so the player owns the whole team before
            // the match starts.
            foreach (var card in MultiplayerData.GetPlayerTeamForMatch())
                CardUtils.AddCards(card, 1, true);
            MultiplayerData.NextOpponent = new OpponentData
            {
                PlayfabID = "opponent", Name = "Opponent", Type = OpponentType.Player,
                Cards = new[] { CardID.Moreau, CardID.Okafor, CardID.Ferreira, CardID.Barnetta, CardID.Kowalski }.Select(c => new LevelCardSetup { CardID = c, Level = 2 }).ToList()
            };
            Assert.True(MultiplayerLeaguesManager.Instance.StartMatch());
            Assert.True(Engine.RunUntil(() => (Match = UnityEngine.Object.FindObjectOfType<MatchManager>()) != null && Match.RunningGame, 300));
            Assert.True(Match.AIToggleButton.gameObject.activeInHierarchy);

            // Allows up to 5000 frames of 0.25 s for the match to end on its own with no taps.
            Assert.True(Engine.RunUntil(() => !Match.RunningGame, 5000, 0.25f));
            Engine.RunFrames(20, 0.25f);

            Assert.NotEqual(MatchManager.Result.Draw, Match.BattleResult);
            // The log must show a third turn, an ability use and the end message, so the match
            // really ran for several turns.
            Assert.Contains(Debug.Lines, l => l == "Turn 3");
            Assert.Contains(Debug.Lines, l => l.Contains(" uses "));
            Assert.Contains(Debug.Lines, l => l.StartsWith("Match over after"));
            Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void SurrenderFromTheOptionsEndsTheMatchAndPotionsAreApplied()
        {
            StartMatch(Team(CardID.Horvath, CardID.Kowalski), Team(CardID.Barnetta, CardID.Lindqvist));
            var screen = UnityEngine.Object.FindObjectOfType<LevelScreenController>();
            // Potions are hidden in a league match; setting the campaign flag and dispatching turn
            // control makes the button usable.
            Assert.False(screen.Potions.gameObject.activeSelf);

            // Potions are offered in the campaign only.
            Match.IsCampaing = true;
            Match.OnShowTurnControl.Dispatch(true);
            // Twelve diamonds are given; the first potion raises the two cards from 40 to 55 and
            // 45 and costs 5 diamonds, leaving 7.
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Diamonds, 12) });
            Card(Match.player1, 0).Health = 40;
            Card(Match.player1, 1).Health = 40;
            Assert.True(screen.Potions.Click());
            var potions = (OfferPotionsWindowController) GameCore.WindowMgr.FocusWindowDetail.WindowController;
            Assert.True(potions.BuyButtons[0].Click());
            Engine.RunFrames(10, 0.1f);
            Assert.Equal(55, Card(Match.player1, 0).Health);
            Assert.Equal(45, Card(Match.player1, 1).Health);
            Assert.Equal("+5", Controller(Match.player1, 1).Effect.Health.Damage.text);
            Assert.Equal(7, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.True(screen.PotionAlarm.activeSelf);

            // Bought once a match; then the shop is offered when the gems do not pay.
            Assert.True(screen.Potions.Click());
            // The first potion's button is off after one purchase, and clicking the second takes
            // no diamonds, leaving 7.
            Assert.False(potions.BuyButtons[0].interactable);
            Assert.True(potions.BuyButtons[1].Click());
            Assert.Equal(7, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.True(potions.CloseButton.Click());
            // The screen's private potion info is read by reflection, and only the first of the
            // three potions is marked bought.
            Assert.Equal(new[] { true, false, false }, screen.GetType().GetField("_infoPotions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen) is OfferPotionsWindowController.PotionsInfo info ? info.Bought : null);

            // With the campaign flag cleared, the surrender is counted in the multiplayer losses.
            Match.IsCampaing = false;
            Assert.True(screen.OptionsButton.Click());
            var options = (LevelSettingsWindowController) GameCore.WindowMgr.FocusWindowDetail.WindowController;
            Assert.True(options.SurrenderButton.Click());
            Assert.False(Match.RunningGame);
            Assert.True(Engine.RunUntil(() => Match.BattleResult == MatchManager.Result.Defeat, 100, 0.1f));
            Assert.Equal(1, GlobalData.StatsData.MatchesLostMultiplayer);
        }

        [Fact]
        public void TauntStealthAndStealthHunterPickTheTarget()
        {
            // Each target() call asks which opponent card is aimed at and which is actually hit,
            // written as aim>hit.
            StartMatch(Team(CardID.Barnetta), Team(CardID.Okafor, CardID.Lindqvist, CardID.Horvath, CardID.Kowalski));
            var attacker = Card(Match.player1, 0);
            var okafor = Card(Match.player2, 0);
            var horvath = Card(Match.player2, 2);
            Func<string> target = () =>
            {
                var result = Match.player2.GetCardNearOccupiedController(0, attacker);
                return result.desiredTarget.MatchCard.card + ">" + result.actualTarget.MatchCard.card;
            };

            // By default the card in slot 2 takes the hit aimed at slot 0; ignoring taunt, or
            // stunning that card, sends the hit back to slot 0.
            Assert.Equal("Okafor>Horvath", target());
            attacker.IgnoreTaunt = true;
            Assert.Equal("Okafor>Okafor", target());
            attacker.IgnoreTaunt = false;
            horvath.Stun = 1;
            Assert.Equal("Okafor>Okafor", target());
            horvath.Stun = 0;
            horvath.DefensePriority = 0;
            // With defence priority 0 on the slot 2 card and -1 on slot 0, the slot 1 card becomes
            // both the aim and the hit, and a stealth hunter goes back to slot 0.
            okafor.DefensePriority = -1;
            Assert.Equal("Lindqvist>Lindqvist", target());
            attacker.StealthHunter = true;
            Assert.Equal("Okafor>Okafor", target());
            attacker.StealthHunter = false;
            // With the other three slots emptied, slot 0 is the only possible target.
            foreach (var slot in Match.player2.ActiveCardsSlots.Skip(1))
                slot.SetSlot(CardID.Undefined, 0);
            Assert.Equal("Okafor>Okafor", target());
        }

        [Fact]
        public void SplashHitsTheNeighboursAndAllHitsEveryone()
        {
            StartMatch(Team(CardID.Kowalski), Team(CardID.Okafor, CardID.Lindqvist, CardID.Moreau, CardID.Barnetta));
            // All four opponents are stunned for 5 turns so none hit back, and only the player's
            // damage changes the numbers.
            foreach (var slot in Enumerable.Range(0, 4))
                Card(Match.player2, slot).Stun = 5;
            Func<int[]> health = () => Enumerable.Range(0, 4).Select(i => Card(Match.player2, i).Health).ToArray();

            PlayTurn();
            // After the first turn the values show the splash pattern; with attack type All, the
            // second turn lowers every card: 43 to 36, 34 to 26, 70 to 66 and 40 to 32.
            Assert.Equal(new[] { 43, 34, 70, 40 }, health());
            Card(Match.player1, 0).AttackType = PlayerAttackType.All;
            PlayTurn();
            Assert.Equal(new[] { 36, 26, 66, 32 }, health());

            // The weakest card, or the next weakest when that one is excepted.
            Assert.Equal(26, Match.player2.GetWeaknessCard().MatchCard.Health);
            Assert.Equal(32, Match.player2.GetWeaknessCard(Card(Match.player2, 1)).MatchCard.Health);
        }

        [Fact]
        public void PoisonHurtsAtTurnStartAndStunSkipsTheTurn()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Horvath));
            var barnetta = Card(Match.player1, 0);
            var horvath = Card(Match.player2, 0);
            // The player's card gets poison 4, and the opponent's card gets a one-turn stun.
            barnetta.Poison = 4;
            horvath.Stun = 1;

            PlayTurn();
            // The player's card loses only the 4 from poison (40 to 36) and the opponent takes 9
            // (60 to 51); the poison stays at 4 and the stun is used up.
            Assert.Equal(36, barnetta.Health);
            Assert.Equal(51, horvath.Health);
            Assert.Equal(new[] { 4, 0 }, new[] { barnetta.Poison, horvath.Stun });

            // Poison kills at the start of the card's turn, before it can attack.
            barnetta.Health = 3;
            // With 3 health, poison 4 kills the card at the start of its turn, so the opponent
            // stays at 51 and the match ends.
            PlayTurn();
            Assert.False(Match.RunningGame);
            Assert.Null(Card(Match.player1, 0));
            Assert.Equal(51, horvath.Health);
        }

        [Fact]
        public void LifeDrainHealsByTheDamageDoneAndSpikesHurtTheAttacker()
        {
            StartMatch(Team(CardID.Barnetta), Team(CardID.Moreau));
            var barnetta = Card(Match.player1, 0);
            var moreau = Card(Match.player2, 0);
            barnetta.Health = 20;
            // Life drain 10 against a stunned opponent with spikes 3: the hit of 8 heals 8 and the
            // spikes cost 3, so 20 becomes 25 and 70 becomes 62.
            barnetta.LifeDrain = 10;
            moreau.Spike = 3;
            moreau.Stun = 1;

            PlayTurn();
            Assert.Equal(20 - 3 + 8, barnetta.Health);
            Assert.Equal(70 - 8, moreau.Health);
        }

        [Fact]
        public void SpeedBurstsStackUpToTheirMaximumAndWearOff()
        {
            StartMatch(Team(CardID.Horvath), Team(CardID.Barnetta));
            var burst = UnityEngine.Object.FindObjectOfType<SpeedBurstController>();
            // Before a turn starts the burst button takes no raycasts; after Next turn and one
            // step it does.
            Assert.False(burst.ActivateSpeedBurstButton.image.raycastTarget);
            Assert.True(Match.NextTurn.Click());
            Engine.Step(0.02f);
            Assert.True(burst.ActivateSpeedBurstButton.image.raycastTarget);

            for (int i = 0; i < 7; i++)
                Assert.True(burst.ActivateSpeedBurstButton.Click());
            Engine.RunFrames(3, 0.02f);
            // After seven clicks the scale lies between 1 + 5*2 and 1 + 5*3, so stacking stops
            // short of seven bursts; twenty more 0.02 s frames bring it back to 1.
            Assert.InRange(Time.timeScale, 1f + 5 * 2f, 1f + 5 * 3f);
            Engine.RunFrames(20, 0.02f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void StarGoalsAndChargesShowTheirState()
        {
            var on = new GameObject("Done");
            // The display is built by hand, wiring the localize component, the toggle that holds
            // the Done object, and the two term selectors.
            var goal = Inspector.Make<StarRequirementDisplay>("Goal", d =>
            {
                d.Localize = d.gameObject.AddComponent<I2.Loc.Localize>();
                d.LocalizationParamsManager = d.gameObject.AddComponent<I2.Loc.LocalizationParamsManager>();
                d.ToggleDisplays = Inspector.Make<Assets.ExternalAssets.DorlaVia.View.Effect.ToggleDisplays>("Toggle", t => t.OnDisplays = new[] { on });
                d.WinTerm = new DorlaVia.I2Utils.I2TermSelector { Term = "Stars/Win" };
                d.MinGoalsTerm = new DorlaVia.I2Utils.I2TermSelector { Term = "Stars/MinGoals" };
                d.ParamID = "VALUE";
            });
            // MinScoredGoals picks the min-goals term and false leaves Done off; Win with true
            // picks the win term and turns Done on; an undefined requirement value throws.
            goal.Setup(Requirement.MinScoredGoals, "3", false);
            Assert.Equal("Stars/MinGoals", goal.Localize.Term);
            Assert.False(on.activeSelf);
            goal.Setup(Requirement.Win, null, true);
            Assert.Equal("Stars/Win", goal.Localize.Term);
            Assert.True(on.activeSelf);
            Assert.Throws<ArgumentOutOfRangeException>(() => goal.Setup((Requirement) 9, null, true));

            // With a 0.5 s charge time, ten 0.1 s steps each followed by Charge must report Ready
            // exactly once, and Finish resets the current time to 0.
            var charger = Add<Assets.Scripts.Utils.AbilityCharger>();
            int ready = 0;
            charger.OnChargeUpdateSignal.AddListener(c => ready += c.Ready ? 1 : 0);
            charger.Initialize(new Assets.Scripts.Objects.Ability.Ability(), 0.5f);
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(0.1f);
                charger.Charge();
            }
            Assert.Equal(1, ready);
            charger.Finish(1);
            Assert.Equal(0f, charger.CurrentTime);
        }
    }
}
