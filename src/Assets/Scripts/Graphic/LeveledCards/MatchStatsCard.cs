/*
 * Holds one card's changeable combat stats for a match. The constructor seeds damage, health,
 * initiative and armor from the per-level fighter stats, and attack type, taunt values, shield,
 * life drain and spike from the card definition. Health and MaxHealth both start at the level's
 * health, while Poison, Stun and ActiveAbility keep their defaults. Special abilities are created
 * for each ability action unlocked at the card's level. The six signals let the controller and
 * abilities react at turn start and end, before death, around attacks and after damage.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Utils;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A plain object with no Unity behaviour. Its stat fields are public, so controllers change
    /// them in place.
    /// </summary>
    public class MatchStatsCard
    {
        public int Level;
        public int Initiative;
        public CardID card;
        public LevelTeamController Team;
        public LevelTeamController OpponentTeam;
        public int Attack;
        public PlayerAttackType AttackType;
        public int DefensePriority;
        public int AttacksNum;
        public int TauntBreak;
        public bool IgnoreTaunt;
        public bool StealthHunter;
        /// <summary>
        /// Health is current health and can reach 0. MaxHealth is the cap that healing respects.
        /// </summary>
        public int Health;
        public int MaxHealth;
        public int Armor;
        public int Shield;
        public int LifeDrain;
        public int Spike;
        public int Poison;
        public int Stun;
        /// <summary>
        /// Not set by the constructor. Controller code treats null as having no active ability.
        /// </summary>
        public ActionActiveAbility ActiveAbility;
        private List<SpecialAbility> _cardAbilities;
        /// <summary>
        /// Link back to the card's controller, left unset by the constructor.
        /// </summary>
        internal MatchCardController Controller;

        public PlayerClassTag ClassTag { get; set; }

        public Signal SignalOnStartTurn
        {
            get { return _signalOnStartRound; }
        }

        public Signal SignalOnEndTurn
        {
            get { return _signalOnEndRound; }
        }

        public Signal SignalBeforeDie
        {
            get { return _signalBeforeDie; }
        }

        public Signal SignalBeforeAttack
        {
            get { return _signalBeforeAttack; }
        }

        public Signal SignalAfterAttack
        {
            get { return _signalAfterAttack; }
        }

        public Signal<int> SignalAfterTakeDamage
        {
            get { return _signalAfterTakeDamage; }
        }

        /// <summary>
        /// With ignoreAbility the stats have no special abilities. Otherwise an action is included
        /// when level is at least its AviableFromlevel, so level 3 gets actions from levels 1 to 3
        /// but not 4.
        /// </summary>
        public MatchStatsCard(CardID card, int level, LevelTeamController player, LevelTeamController opponent, bool ignoreAbility = false)
        {
            this.card = card;
            Level = level;
            Team = player;
            OpponentTeam = opponent;
            CardUpgradeConstants.FighterLevelStats fighterLevelStats = CardUpgradeConstants.GetFighterLevelStats(card, Level);
            CardDefinition cardDefinition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(card);
            ClassTag = cardDefinition.ClassTag;
            Attack = fighterLevelStats.Damage;
            Health = fighterLevelStats.Health;
            MaxHealth = fighterLevelStats.Health;
            Initiative = fighterLevelStats.Initiative;
            AttackType = cardDefinition.AttackType;
            DefensePriority = cardDefinition.DefensePriority;
            AttacksNum = cardDefinition.NumOfAttack;
            TauntBreak = cardDefinition.TauntBreak;
            IgnoreTaunt = cardDefinition.IgnoreTaunt;
            StealthHunter = cardDefinition.StealthHunter;
            Armor = fighterLevelStats.Armor;
            Shield = cardDefinition.Shield;
            LifeDrain = cardDefinition.LifeDrain;
            Spike = cardDefinition.Spike;
            _cardAbilities = new List<SpecialAbility>();
            for (int i = 0; i < cardDefinition.SpecialAbilityAction.Length; i++)
            {
                if (level >= cardDefinition.SpecialAbilityAction[i].AviableFromlevel && !ignoreAbility)
                {
                    SpecialAbility ability = new SpecialAbility(this, Team, OpponentTeam, cardDefinition.SpecialAbilityAction[i]);
                    _cardAbilities.Add(ability);
                }
            }
        }

        /// <summary>
        /// Created once per stats object. Die removes every listener from these signals when the
        /// card dies.
        /// </summary>
        private readonly Signal _signalOnStartRound = new Signal();

        private readonly Signal _signalOnEndRound = new Signal();

        private readonly Signal _signalBeforeDie = new Signal();

        private readonly Signal _signalBeforeAttack = new Signal();

        private readonly Signal _signalAfterAttack = new Signal();

        private readonly Signal<int> _signalAfterTakeDamage = new Signal<int>();
    }
}
