/*
 * Holds one fighter's match stats, health, damage and armor, taken from the card's level stats,
 * and raises an event on each change. The Health setter clamps at zero and notifies listeners and,
 * for the current player, the PlayerController. It then eliminates the player at near-zero health
 * or revives an eliminated one whose health returns. Current-player status follows
 * PlayerController.OnPlayerSelected, subscribed from the constructor with a flag that prevents a
 * second subscription. Ability and goal damage are reduced by Armor as a fraction.
 */
using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Utils;
using UnityEngine;

[Serializable]
    public class MatchPlayer
    {
        public MatchPlayer(
            PlayerController playerController,
            LevelCardSetup cardSetup,
            PlayerController opponentTeam
        )
        {
            _playerController = playerController;
            var cardDefinition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardSetup.CardID);
            var fighterLevelStats = CardUpgradeConstants.GetFighterLevelStats(cardSetup.CardID, cardSetup.Level);
            // HealthMax is set before Health so the health-changed path already sees the correct
            // maximum. No subscriber exists yet, so this raises nothing outside the object.
            HealthMax = fighterLevelStats.Health;
            Health = fighterLevelStats.Health;
            _damage = fighterLevelStats.Damage;
            _armor = fighterLevelStats.Armor;
            StartingDamage = fighterLevelStats.Damage;
            StartingArmor = fighterLevelStats.Armor;
            CardSetup = cardSetup;
            Avatar = cardDefinition.AvatarDefinition;
            Subscribe();
        }
        
        public delegate void OnHealthChangedAction(float newValue, float maxHealth, float difference);
        public delegate void OnDamageChangedAction(float newValue, float startingValue);
        public delegate void OnArmorChangedAction(float newValue, float startingValue);
        public delegate void OnDamagedByHitAction();
        public delegate void OnEliminatedAction();
        public delegate void OnRevivedAction();
        public delegate void OnSelectedAction();
        public delegate void OnDeselectedAction();
        
        /// <summary>
        /// Goal damage taken is scaled by GoalMultiplierIncoming in DamageByGoal.
        /// </summary>
        public float GoalMultiplierOutgoing = 1f;
        public float GoalMultiplierIncoming = 1f;
        
        public event OnHealthChangedAction OnHealthChanged;
        
        public event OnDamageChangedAction OnDamageChanged;
        
        public event OnArmorChangedAction OnArmorChanged;
        
        public event OnDamagedByHitAction OnDamagedByHit;
        
        public event OnSelectedAction OnSelected;
        
        public event OnDeselectedAction OnDeselected;
        
        public event OnEliminatedAction OnEliminated;
        
        public event OnRevivedAction OnRevived;
        
        public LevelCardSetup CardSetup { get; private set; }

        public CardID CardID => CardSetup != null ? CardSetup.CardID : CardID.Undefined;

        public PlayerAvatarDefinition Avatar { get; private set; }

        public float Health
        {
            get => _health;
            set
            {
                // The difference is measured after clamping: with 10 health, setting -5 stores 0
                // and reports -10.
                value = Mathf.Max(value, 0);
                var difference = value - _health;
                _health = value;
                OnHealthChanged?.Invoke(value, HealthMax, difference);

                if (_isCurrentPlayer)
                {
                    _playerController.OnCurrentPlayerHealthChanged(value, HealthMax, difference);
                }
            
                // Every set that lands below 0.01 calls Eliminate, even if the player is already
                // eliminated, so the elimination events fire again.
                if (Mathf.Abs(value) < 0.01f) Eliminate();
                else if (_isEliminated) Revive();
            }
        }

        public float HealthMax { get; set; }

        public float Damage
        {
            get => _damage;
            set
            {
                // Damage and Armor are not clamped; listeners get the starting value to compare
                // against.
                PlayStatChangeSound(value, _damage);
                _damage = value;
                OnDamageChanged?.Invoke(value, StartingDamage);
            }
        }
        
        private float _scale = 1;
        public float Scale => _scale;
        
        public float Armor
        {
            get => _armor;
            set
            {
                PlayStatChangeSound(value, _armor);
                _armor = value;
                OnArmorChanged?.Invoke(value, StartingArmor);
            }
        }

        
        public bool IsCurrentPlayer => _isCurrentPlayer;

        public bool IsEliminated => _isEliminated;

        public float StartingDamage { get; private set; }

        public float StartingArmor { get; private set; }

        public PlayerController PlayerController => _playerController;

        public SpecialAbility SpecialAbility => _specialAbility; 
        
        private float _health;
        private float _damage;
        private float _armor;
        private PlayerController _playerController;
        private bool _isCurrentPlayer;
        private bool _isEliminated;
        private bool _listenersRegistered;
        private SpecialAbility _specialAbility;
        
        
        
        
        private void OnEnable()
        {
            Subscribe();
        }
        
        private void OnDisable()
        {
            Unsubscribe();
        }

        public void DamageByHit(float damage)
        {
        }

        /// <summary>
        /// Applies only while health is above zero. Example: armor 0.25 and damage 40 remove 30
        /// health.
        /// </summary>
        public void DamageByAbility(float damage)
        {
            if (Health > 0)
            {
                Health -= (1 - Armor) * damage;
            }
        }

        /// <summary>
        /// No health check here. Example: armor 0.25, GoalMultiplierIncoming 2, damage 10 removes
        /// 15.
        /// </summary>
        public void DamageByGoal(float damage)
        {
            Health -= (1 - Armor) * GoalMultiplierIncoming * damage;
        }
        
        private void Subscribe()
        {
            // The _listenersRegistered flag keeps repeated calls from adding the handler twice;
            // Unsubscribe clears it so a later Subscribe can add it again.
            if (_playerController != null && !_listenersRegistered)
            {
                _playerController.OnPlayerSelected += OnPlayerSelected;
                _listenersRegistered = true;
            }
        }
        
        private void Unsubscribe()
        {
            if (_playerController != null && _listenersRegistered)
            {
                _playerController.OnPlayerSelected -= OnPlayerSelected;
                _listenersRegistered = false;
            }
        }
        
        /// <summary>
        /// The controller is told only when this fighter is the current player, after the event has
        /// fired.
        /// </summary>
        public void Eliminate()
        {
            _isEliminated = true;
            OnEliminated?.Invoke();

            if (_isCurrentPlayer)
            {
                _playerController.OnCurrentPlayerEliminated();
            }
        }

        private void Revive()
        {
            _isEliminated = false;
            OnRevived?.Invoke();
        }

        private void OnPlayerSelected(MatchPlayer player, MatchPlayer prevPlayer)
        {
            // Events fire only on a change of status; selecting the same player again raises
            // nothing.
            if (player == this && !_isCurrentPlayer)
            {
                _isCurrentPlayer = true;
                OnSelected?.Invoke();
            }
            else if (player != this && _isCurrentPlayer)
            {
                _isCurrentPlayer = false;
                OnDeselected?.Invoke();
            }
        }

        private void PlayStatChangeSound(float newValue, float oldValue)
        {
            if (newValue > oldValue)
            {
            }
            else if (newValue < oldValue)
            {
            }
        }
    }
