/*
 * Describes and builds card special abilities. SpecialAbilityInfo holds the configured action
 * kind, a minimum level, a data string and a trigger. SpecialAbility's base constructor turns the
 * action kind into one concrete AAction through a switch. The match constructor then ties the
 * ability to a MatchStatsCard and the two teams and stores active actions in the card's
 * ActiveAbility slot. Only when the card's level reaches AviableFromlevel does it register the
 * action's listeners and a before-die handler that later detaches them.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Utils;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// Configuration for one ability: which action to build, from which card level it becomes live,
    /// a data string and a trigger kind.
    /// </summary>
    public class SpecialAbilityInfo
    {
        public SpecialAbilityAction Action;

        /// <summary>
        /// Compared with the card's level in the match constructor. Below it the ability is still
        /// built and may fill ActiveAbility, but no listeners are registered.
        /// </summary>
        public int AviableFromlevel;
        public string Data;
        public SpecialAbilityTrigger Trigger;
    }

    /// <summary>
    /// Wraps one concrete action for one card. The base constructor builds the action, and the
    /// chained constructors differ in where the card definition and level come from.
    /// </summary>
    public class SpecialAbility
    {
        //персонаж, для которого срабатывает способность
        public MatchStatsCard _player;
        //трибка триггера для срабатывания способности
        private SpecialAbilityTrigger _trigger;

        //цели способности
        private SpecialAbilityTarget _target;

        //команда игрока
        public LevelTeamController PlayerTeam;

        //команда противника
        public LevelTeamController OpponentTeam;

        //данные способности
        public SpecialAbilityInfo InfoAbility;

        //действие способности
        private AAction _action;
        //уровень
        private int _level;

        /// <summary>
        /// Null when the info's Action is None, because that case only logs an error.
        /// </summary>
        public AAction Action
        {
            get { return _action; }
        }

        public MatchStatsCard Player
        {
            get { return _player; }
        }

        /// <summary>
        /// Chains to the base constructor with the card definition from the presets and the card's
        /// own level, so _action and _level exist first. The player and teams are set only after
        /// the action constructor has run, so they are not yet available inside it.
        /// </summary>
        public SpecialAbility(MatchStatsCard player, LevelTeamController playerTeam, LevelTeamController opponentTeam, SpecialAbilityInfo ability) : this(Singleton<LeveledCardPresets>.Instance.GetCardDefinition(player.card), player.Level, ability)
        {
            _player = player;
            PlayerTeam = playerTeam;
            OpponentTeam = opponentTeam;

            //создание записи в слот активных способностей
            if (_action is ActionActiveAbility)
            {
                // The active action becomes reachable through the card itself. Passive actions
                // leave ActiveAbility untouched.
                _player.ActiveAbility = (ActionActiveAbility) _action;
            }

            // Example: AviableFromlevel 3 and card level 2 skips both registrations, so the action
            // never reacts. At level 3 or more both are added. The before-die cleanup is only
            // registered together with the action listeners it undoes.
            if (_level >= ability.AviableFromlevel)
            {
                RegisterListeners();
                _player.SignalBeforeDie.AddListener(OnPlayerEliminated);
            }
        }

        /// <summary>
        /// СПОСОБНОСТИ
        /// </summary>
        /// <param name="cardID">ID карточки Play Fab</param>
        /// <param name="ability">Ability.</param>
        /// <param name="playerLevel">Player level.</param>
        public SpecialAbility(CardID cardID, SpecialAbilityInfo ability, int playerLevel) : this(Card.GetCachedCard(cardID).Definition, playerLevel, ability)
        {
        }

        /// <summary>
        /// Starts true and is read by the parameterless Apply, which returns at once when it is
        /// false.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Sets only level, info and action. It attaches no player, teams or listeners.
        /// </summary>
        public SpecialAbility(CardDefinition cardDef, int playerLevel, SpecialAbilityInfo ability)
        {
            _level = playerLevel;
            InfoAbility = ability;

            // Each action receives this wrapper as its parent, so it can later reach Player,
            // PlayerTeam and OpponentTeam. None logs an error with the card id and leaves _action
            // null. Any value not listed throws NotImplementedException.
            switch (ability.Action)
            {
                case SpecialAbilityAction.Aim:
                    _action = new ActionAim(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.BattleCry:
                    _action = new ActionBattleCry(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Berseker:
                    _action = new ActionBerserker(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.CallOfDuty:
                    _action = new ActionCallOfDutty(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Critical:
                    _action = new ActionCritical(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Curse:
                    _action = new ActionCurse(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Defense:
                    _action = new ActionDefense(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.DefenseStand:
                    _action = new ActionDefenseStand(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Nightmare:
                    _action = new ActionNightmare(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.FirstAid:
                    _action = new ActionFirstAid(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.AllHeal:
                    _action = new ActionAllHeal(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Grow:
                    _action = new ActionGrow(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Heal:
                    _action = new ActionHeal(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.HeavenGate:
                    _action = new ActionHeavenGate(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Charge:
                    _action = new ActionCharge(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Kamikaze:
                    _action = new ActionKamikaze(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Poison:
                    _action = new ActionPoison(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Revive:
                    _action = new ActionRevive(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Sacrfice:
                    _action = new ActionSacrfice(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Weakness:
                    _action = new ActionWeakness(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Stun:
                    _action = new ActionStun(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Explosion:
                    _action = new ActionExplosion(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Shoot:
                    _action = new ActionShoot(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Antidote:
                    _action = new ActionAntidote(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.SpeedUp:
                    _action = new ActionSpeedUp(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.SpeedDown:
                    _action = new ActionSpeedDown(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.GassCloud:
                    _action = new ActionGassCloud(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.Cleanse:
                    _action = new ActionCleanse(this, cardDef, playerLevel);
                    break;

                case SpecialAbilityAction.None:

                    Debug.LogError("None ability try add " + cardDef.CardID.ToString());
                    break;
                default:

                    throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Setting the current state again only logs an error. For example, SetEnabled(true) on a
        /// new ability changes nothing.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (enabled == _isEnabled)
            {
                Debug.LogError("Ability already enabled/disabled");
                return;
            }

            _isEnabled = enabled;
        }
        
        private void OnPlayerSelected()
        {
            Apply();
        }

        private void OnPlayerDeselected()
        {
            Remove();
        }

        /// <summary>
        /// Runs Remove, detaches the action's listeners, then removes itself from SignalBeforeDie,
        /// so later before-die signals no longer reach this wrapper.
        /// </summary>
        private void OnPlayerEliminated()
        {
            Remove();
            UnregisterListeners();
            _player.SignalBeforeDie.RemoveListener(OnPlayerEliminated);
        }

        /// <summary>
        /// Skipped when _action is null, as with a None ability.
        /// </summary>
        private void RegisterListeners()
        {
            if (_action != null)
            {
                _action.RegisterListeners();
            }
        }

        private void UnregisterListeners()
        {
            if (_action != null)
            {
                _action.UnregisterListeners();
            }
        }

        private void Remove()
        {
        }

        private void Apply()
        {
            if (!_isEnabled)
            {
                return;
            }
        }

        /// <summary>
        /// This overload and the one below ignore their arguments and forward to the parameterless
        /// Apply, so the enabled check still applies.
        /// </summary>
        private void Apply(float newHealth, float maxHealth, float difference)
        {
            Apply();
        }

        private void Apply(UnityEngine.Vector2 reflectNormal, UnityEngine.Vector2 ballVelocity, UnityEngine.Vector2 contactPoint)
        {
            Apply();
        }
        private void ApplyOnHitPowerup()
        {
        }

        /// <summary>
        /// An ability counts as active when the avatar presets list a sprite whose AbilityID equals
        /// its Action kind. No match returns false.
        /// </summary>
        internal static bool IsActiveAbility(SpecialAbilityInfo specialAbilityInfo)
        {
            var index = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition.AbilitiesSprites.FindIndex(x => x.AbilityID == specialAbilityInfo.Action);
            if (index != -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires a built action; a None ability leaves _action null.
        /// </summary>
        public DescParamText GetParamsAction(int level, bool isLevelUp)
        {
            return _action.GetDescParam(level, isLevelUp);
        }
    }
}
