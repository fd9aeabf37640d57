/*
 * Tests each special ability action in a league match. Each test attaches a SpecialAbility to a
 * player1 card, casts it through that card's controller, and compares per-slot stat arrays taken
 * before and after the cast. Play fixes player1's four cards and takes only the opponent's list.
 * Give builds an ability from an action and a value packed into its JSON data, and Cast triggers
 * the active ability and runs frames before anything is read. Stat and Lost turn a team into four
 * numbers indexed by slot, so before/after pairs can be subtracted element by element. Later tests
 * cover death triggers, whole turns with cooldowns and the toggle, and the description text built
 * from card definitions.
 */
using System;
using System.Linq;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;
using Xunit;
using static Assets.Scripts.Objects.SpecialAbility.SpecialAbilityAction;

namespace Game.Tests
{
    /// <summary>
    /// The cards' special abilities in a league match. A card is given an ability as its match stats
    /// give it one (a SpecialAbility on the card), and casts it as its turn does.
    /// </summary>
    public class AbilityTests : MatchTest
    {
        /// <summary>
        /// Player1 is always the same four cards, so the slot numbers used in the tests always
        /// refer to Barnetta, Horvath, Kowalski and Moreau in that order.
        /// </summary>
        private void Play(params CardID[] opponent)
        {
            StartMatch(Team(CardID.Barnetta, CardID.Horvath, CardID.Kowalski, CardID.Moreau), Team(opponent));
        }

        /// <summary>
        /// The ability is built and then dropped; the tests depend only on the constructor's effect
        /// on the card. For example, a value of 4 with a more of ,"Percent":[50] gives Data
        /// {"Value":[4],"Percent":[50]}. AviableFromlevel 1 lets the ability apply to cards at
        /// level 1.
        /// </summary>
        private void Give(int slot, SpecialAbilityAction action, int value, string more = "")
        {
            new SpecialAbility(Card(Match.player1, slot), Match.player1, Match.player2,
                new SpecialAbilityInfo { Action = action, AviableFromlevel = 1, Data = "{\"Value\":[" + value + "]" + more + "}" });
        }

        /// <summary>The card casts its active ability, as its turn does, and the cast plays out.</summary>
        private bool Cast(int slot)
        {
            // The returned flag shows whether a cast happened; the tests expect false when no
            // valid target exists. Twelve frames of 0.1 seconds run before the result is returned,
            // so the callers read stats only after the cast has played out.
            bool cast = Controller(Match.player1, slot).UseActiveAbility();
            Engine.RunFrames(12, 0.1f);
            return cast;
        }

        private static int[] Stat(LevelTeamController team, Func<MatchStatsCard, int> stat)
        {
            // An empty slot reads as 0 rather than being skipped, so every array has length 4 and
            // its index stays equal to the slot.
            return Enumerable.Range(0, 4).Select(i => Card(team, i) == null ? 0 : stat(Card(team, i))).ToArray();
        }

        private static int[] Lost(int[] before, int[] after)
        {
            // A positive entry is a drop from before to after. For example, before {60,60,30,0}
            // and after {60,60,20,0} gives {0,0,10,0}.
            return before.Zip(after, (b, a) => b - a).ToArray();
        }

        [Fact]
        public void DamageActionsHitTheirTargets()
        {
            // The opponent has three Horvaths, so slot 3 is empty and always reads 0.
            Play(CardID.Horvath, CardID.Horvath, CardID.Horvath);
            Card(Match.player2, 2).Health = 30;

            Give(0, Aim, 10);
            Assert.True(Cast(0));
            // Only slot 2, lowered to 30 just above, goes down, to 20. The two cards at 60 are
            // left alone.
            Assert.Equal(new[] { 60, 60, 20, 0 }, Stat(Match.player2, c => c.Health));

            // Shoot ignores armour; Explosion hits its target and the neighbours through it.
            var before = Stat(Match.player2, c => c.Health);
            Give(1, Shoot, 8);
            Assert.True(Cast(1));
            // Eight is lost in total for a value of 8, summed across slots so the check does not
            // depend on which card was hit.
            Assert.Equal(8, Lost(before, Stat(Match.player2, c => c.Health)).Sum());
            before = Stat(Match.player2, c => c.Health);
            Give(2, Explosion, 10);
            Assert.True(Cast(2));
            var lost = Lost(before, Stat(Match.player2, c => c.Health)).Where(l => l > 0).ToArray();
            // Each card hit loses 7 for a value of 10. This is the same 3 less that the Critical
            // check below subtracts.
            Assert.True(lost.Length >= 2 && lost.All(l => l == 7));

            // Critical takes a share of the target's health; Sacrfice hurts an enemy and heals a harmed friend.
            before = Stat(Match.player2, c => c.Health);
            Give(3, Critical, 50);
            Assert.True(Cast(3));
            lost = Lost(before, Stat(Match.player2, c => c.Health));
            int hit = Array.FindIndex(lost, l => l > 0);
            // For example, a target at 60 with a value of 50 loses 60 / 2 - 3 = 27.
            Assert.Equal(before[hit] / 2 - 3, lost[hit]);
            Card(Match.player1, 1).Health = 50;
            before = Stat(Match.player2, c => c.Health);
            // Slot 0 already has Aim; this gives it a second ability, and the assertions below
            // expect the cast to act as Sacrfice.
            Give(0, Sacrfice, 6);
            Assert.True(Cast(0));
            Assert.Equal(3, Lost(before, Stat(Match.player2, c => c.Health)).Sum());
            // The enemies lose only 3 of the 6, but the friend at 50 gains the full 6.
            Assert.Equal(56, Card(Match.player1, 1).Health);
        }

        [Fact]
        public void SacrificeRefusedForWantOfAnEnemyKeepsNoFriendForTheNextCast()
        {
            Play(CardID.Horvath);
            Give(0, Sacrfice, 6);
            Card(Match.player1, 1).Health = 50;
            // Emptying the opponent's only slot leaves no enemy, so the cast is refused even
            // though slot 1 is harmed.
            Match.player2.ActiveCardsSlots[0].SetSlot(CardID.Undefined, 0);
            Assert.False(Cast(0));

            // The enemy comes back and the friend is healed to full. A second refusal shows that
            // the friend found in the refused cast is not kept as a heal target.
            Match.player2.ActiveCardsSlots[0].SetSlot(CardID.Horvath, 1);
            Card(Match.player1, 1).Health = Card(Match.player1, 1).MaxHealth;
            Assert.False(Cast(0));
        }

        [Fact]
        public void HealActionsHealHarmedCardsUpToTheirMaximum()
        {
            Play(CardID.Barnetta);
            Give(2, Heal, 10);
            // With nobody harmed the heal is refused, and a refused cast leaves the cooldown at 0.
            Assert.False(Cast(2));
            Assert.Equal(0, Card(Match.player1, 2).ActiveAbility.Cooldown);

            Card(Match.player1, 1).Health = 30;
            Assert.True(Cast(2));
            Assert.Equal(40, Card(Match.player1, 1).Health);
            // The card's view and its floating effect text both show the heal, as well as the
            // model.
            Assert.Equal("40", Controller(Match.player1, 1).View.Health.ValueText.text);
            Assert.Equal("+10", Controller(Match.player1, 1).Effect.Health.Damage.text);

            Give(1, FirstAid, 15);
            Assert.True(Cast(1));
            // This takes slot 1 from 40 to 55 with a value of 15.
            Assert.Equal(55, Card(Match.player1, 1).Health);

            Card(Match.player1, 3).Health = 68;
            Give(0, AllHeal, 5);
            Assert.True(Cast(0));
            // Slot 1 goes from 55 to 60, and slot 3 stops at 70 instead of 73. Slots 0 and 2 do
            // not change.
            Assert.Equal(new[] { 40, 60, 45, 70 }, Stat(Match.player1, c => c.Health));
        }

        [Fact]
        public void PoisonActionsPoisonAndAntidotesCure()
        {
            Play(CardID.Barnetta, CardID.Okafor, CardID.Lindqvist, CardID.Kowalski);
            Give(1, Poison, 4);
            Assert.True(Cast(1));
            // Only slot 1 is poisoned, with the full 4.
            Assert.Equal(new[] { 0, 4, 0, 0 }, Stat(Match.player2, c => c.Poison));
            Give(2, GassCloud, 2);
            Assert.True(Cast(2));
            // GassCloud adds 2 to slots 1 to 3 but not slot 0. On slot 1 it stacks onto the
            // earlier 4, giving 6.
            Assert.Equal(new[] { 0, 6, 2, 2 }, Stat(Match.player2, c => c.Poison));

            Controller(Match.player1, 0).AddStats(StatsType.Poison, 5);
            Give(3, Antidote, 0);
            Assert.True(Cast(3));
            // Antidote clears all 5 points even with a value of 0.
            Assert.Equal(0, Card(Match.player1, 0).Poison);
            Controller(Match.player1, 0).AddStats(StatsType.Poison, 5);
            Controller(Match.player1, 1).AddStats(StatsType.Poison, 2);
            Give(3, Cleanse, 3);
            Assert.True(Cast(3));
            // Cleanse takes 3 from each friend but never goes below zero: 5 becomes 2 and 2
            // becomes 0.
            Assert.Equal(new[] { 2, 0, 0, 0 }, Stat(Match.player1, c => c.Poison));
        }

        [Fact]
        public void StunActionStunsTheNearestEnemyWithoutStacking()
        {
            Play(CardID.Barnetta, CardID.Okafor, CardID.Lindqvist);
            Give(2, Stun, 2);
            Assert.True(Cast(2));
            Give(2, Stun, 1);
            Assert.True(Cast(2));
            // A second Stun of 1 on a target already stunned for 2 leaves 2, not 3. The stun lands
            // on slot 2, facing the caster.
            Assert.Equal(new[] { 0, 0, 2, 0 }, Stat(Match.player2, c => c.Stun));
            Assert.Equal("2", Controller(Match.player2, 2).View.Stun.ValueText.text);
        }

        [Fact]
        public void StatActionsChangeFriendsAndEnemies()
        {
            Play(CardID.Barnetta, CardID.Okafor, CardID.Lindqvist);
            var attack = Stat(Match.player1, c => c.Attack).Sum();
            var armor = Stat(Match.player1, c => c.Armor).Sum();
            var initiative = Stat(Match.player1, c => c.Initiative).Sum();
            // Slot 0 is given two abilities in a row, BattleCry and then SpeedUp. Each cast uses
            // the ability just given.
            foreach (var (slot, action, value) in new[] { (0, BattleCry, 3), (1, Grow, 2), (2, Defense, 2), (3, DefenseStand, 1), (0, SpeedUp, 2) })
            {
                Give(slot, action, value);
                Assert.True(Cast(slot));
            }
            Assert.Equal(attack + 5, Stat(Match.player1, c => c.Attack).Sum());
            // Only the team totals are checked, so the test does not depend on which friends each
            // buff reaches.
            Assert.Equal(armor + 6, Stat(Match.player1, c => c.Armor).Sum());
            Assert.Equal(initiative + 2, Stat(Match.player1, c => c.Initiative).Sum());

            attack = Stat(Match.player2, c => c.Attack).Sum();
            initiative = Stat(Match.player2, c => c.Initiative).Sum();
            Card(Match.player1, 3).Health = 50;
            foreach (var (slot, action, value) in new[] { (0, Curse, 2), (1, Weakness, 3), (2, SpeedDown, 1), (3, Nightmare, 1) })
            {
                Give(slot, action, value);
                Assert.True(Cast(slot));
            }
            Assert.Equal(attack - 10, Stat(Match.player2, c => c.Attack).Sum());
            Assert.Equal(initiative - 1, Stat(Match.player2, c => c.Initiative).Sum());
            // Slot 3, set to 50 before the debuffs, ends at 55 after Nightmare.
            Assert.Equal(55, Card(Match.player1, 3).Health);

            // Berserker, once, when a hit leaves the card under its share of health.
            Give(1, Berseker, 4, ",\"Percent\":[50]");
            var horvath = Controller(Match.player1, 1);
            int attackBefore = horvath.MatchCard.Attack, armorBefore = horvath.MatchCard.Armor;
            // A first hit of 20 does not cross the threshold, so attack stays the same.
            horvath.TakeDamage(20, null, true);
            Assert.Equal(attackBefore, horvath.MatchCard.Attack);
            horvath.TakeDamage(15, null, true);
            horvath.TakeDamage(15, null, true);
            // The following two hits both leave the card under the threshold, yet attack and
            // armour each rise by 4 only once.
            Assert.Equal(new[] { attackBefore + 4, armorBefore + 4 }, new[] { horvath.MatchCard.Attack, horvath.MatchCard.Armor });
        }

        [Fact]
        public void BeforeDeathActionsAndReviveAct()
        {
            Play(CardID.Horvath, CardID.Okafor);
            Give(0, CallOfDuty, 0);
            Give(1, HeavenGate, 10);
            Give(2, Kamikaze, 8);
            // Slot 1 is given priority 0, so the check after the first death can count exactly one
            // card with priority 1.
            Card(Match.player1, 1).DefensePriority = 0;
            new SpecialAbility(Card(Match.player1, 3), Match.player1, Match.player2,
                new SpecialAbilityInfo { Action = Revive, AviableFromlevel = 1, Data = "{\"Card\":\"Santos\",\"Level\":2}" });
            foreach (var card in Enumerable.Range(0, 4).Select(i => Card(Match.player1, i)))
            {
                // Every friend is set to 20, so each 500 hit below is sure to kill.
                card.Health = 20;
            }

            Controller(Match.player1, 0).TakeDamage(500, null, true);
            Engine.RunFrames(12, 0.1f);
            Assert.Equal(1, Stat(Match.player1, c => c.DefensePriority).Count(p => p == 1));

            Controller(Match.player1, 1).TakeDamage(500, null, true);
            Engine.RunFrames(12, 0.1f);
            // HeavenGate, set off by slot 1's death, heals slot 2 from 20 to 30.
            Assert.Equal(30, Card(Match.player1, 2).Health);

            Controller(Match.player1, 2).TakeDamage(500, null, true);
            Engine.RunFrames(12, 0.1f);
            // Kamikaze with a value of 8 costs Horvath 5 and Okafor 7.
            Assert.Equal(new[] { 60 - 5, 50 - 7, 0, 0 }, Stat(Match.player2, c => c.Health));

            Controller(Match.player1, 3).TakeDamage(500, null, true);
            Engine.RunFrames(12, 0.1f);
            Assert.Equal(CardID.Santos, Card(Match.player1, 3).card);
            Assert.Equal(2, Card(Match.player1, 3).Level);
            Assert.Equal(1, Match.player1.NumActiveCards());
            // The revived Santos at level 2 counts as the one active card, so the match goes on.
            Assert.True(Match.RunningGame);
        }

        [Fact]
        public void ActiveAbilityCoolsDownAndTheToggleHoldsIt()
        {
            // Slot 0 is Barnetta at level 1, with Horvath behind it; the opponent has Okafor and
            // Moreau.
            StartMatch(new[] { new LevelCardSetup { CardID = CardID.Barnetta, Level = 1 } }.Concat(Team(CardID.Horvath)).ToArray(), Team(CardID.Okafor, CardID.Moreau));
            new SpecialAbility(Card(Match.player1, 1), Match.player1, Match.player2,
                new SpecialAbilityInfo { Action = Charge, AviableFromlevel = 1, Data = "{\"Value\":[5]}" });
            var shoot = Card(Match.player1, 0).ActiveAbility;
            var ability = Controller(Match.player1, 0).View.ActiveAbility;
            // Raising Barnetta and Okafor to 500 keeps both alive for all six turns, so every
            // entry in lost is one full turn's damage.
            Card(Match.player1, 0).Health = 500;
            var okafor = Card(Match.player2, 0);
            var moreau = Card(Match.player2, 1);
            okafor.Health = 500;
            var cooldowns = new string[6];
            var lost = new int[6];
            var charged = new int[6];
            for (int turn = 0; turn < 6; turn++)
            {
                if (turn == 5)
                {
                    // Switched off by the player's tap on the card; the opponent's cards keep theirs.
                    Assert.True(ability.Button.Click());
                    Assert.False(ability.ReadyObject.activeSelf);
                    // SwitchAbility on an opponent's controller is expected to leave bUseAbility
                    // true.
                    Controller(Match.player2, 0).SwitchAbility();
                    Assert.True(Controller(Match.player2, 0).bUseAbility);
                }
                int health = okafor.Health, moreauHealth = moreau.Health;
                PlayTurn();
                // The model's cooldown and the view's text are joined as "model/text", so each
                // entry checks that they agree.
                cooldowns[turn] = shoot.Cooldown + "/" + ability.CooldownText.text;
                lost[turn] = health - okafor.Health;
                charged[turn] = moreauHealth - moreau.Health;
            }
            // The ability fires on turn 2 and resets the cooldown to 2, which counts back to 0 by
            // turn 4. On turn 5 it is switched off and stays at 0.
            Assert.Equal(new[] { "1/1", "0/0", "2/2", "1/1", "0/0", "0/0" }, cooldowns);
            // Turn 2 costs Okafor 8 more than the usual 11. Turn 5, with the ability switched off,
            // costs only the usual 11.
            Assert.Equal(new[] { 11, 11, 19, 11, 11, 11 }, lost);
            // Horvath's first hit on Moreau is charged: 7, then 2 per turn after that, a
            // difference of 5.
            Assert.Equal(new[] { 7, 2, 2 }, charged.Take(3));
            Assert.Equal(6, Card(Match.player1, 1).Attack);
        }

        [Fact]
        public void DebugExportsWriteTheCardsToTheLog()
        {
            LoadManagers();
            LeveledCardPresets.Instance.ExportCardDefinitions();
            LeveledCardPresets.Instance.ExportItems();
            // Only the start of each exported JSON line is checked.
            Assert.Contains(Debug.Lines, l => l.StartsWith("{\"Cards\": [{"));
            Assert.Contains(Debug.Lines, l => l.StartsWith("{\"ItemId\": "));
        }

        [Fact]
        public void DescriptionsShowTheValueAndTheNextLevelsGain()
        {
            LoadManagers();
            DescParamText Describe(CardID card, int level, bool levelUp)
            {
                var definition = LeveledCardPresets.Instance.GetCardDefinition(card);
                return new SpecialAbility(definition, level, definition.SpecialAbilityAction[0]).GetParamsAction(level, levelUp);
            }

            // Barnetta's value is 8 at level 1, and level up adds the next level's gain of +1.
            Assert.Equal("8 <color=#bada55>+1</color>", Describe(CardID.Barnetta, 1, true).Param1);
            // With levelUp false only the value is shown, without the gain.
            Assert.Equal("9", Describe(CardID.Barnetta, 2, false).Param1);
            // The value is 8 + 9 = 17 at level 10, and no gain follows even though levelUp is
            // true.
            Assert.Equal("17", Describe(CardID.Barnetta, 10, true).Param1);
            var berserker = Describe(CardID.Moreau, 3, true);
            // Moreau's Berserker at level 3 shows the flat value in Param1 and the percent with
            // its gain in Param3.
            Assert.Equal(new[] { "4", "30% <color=#bada55>+5</color>" }, new[] { berserker.Param1, berserker.Param3 });
            Assert.Equal("<color=#008000ff>Horvath</color>", Describe(CardID.Ferreira, 3, true).Param1);

            var heal = LeveledCardPresets.Instance.GetCardDefinition(CardID.Kowalski);
            // The comparison is to 3 decimal places.
            Assert.Equal(10f / 3f, new SpecialAbility(heal, 1, heal.SpecialAbilityAction[0]).Action.GetQualityRatingHealth(), 3);
        }
    }
}
