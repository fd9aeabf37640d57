/*
 * Connects a player or opponent on the field to a brain. It holds the control state the brain
 * writes, and exposes the player's and opponent's controllers as state providers. It supplies the
 * stats to use: the brain's override when it has one, otherwise stats loaded for the assigned
 * card. Think lets the brain write the controls, or clears them when thinking is off or no brain
 * is set. It then merges in on-screen touch buttons. Initialize must run with a non-null brain
 * before that brain can act.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
	/// <summary>
	/// This component is the link between player/opponent entities and AI
	/// </summary>
	public class SoccerPlayerInteligence : MonoBehaviour, IPlayerInteligence, IPlayerStatsHolder
	{
		[Header("CurrentActions")]
		public CurrentPlayerControls Controls;

		/// <summary>
		/// Not read by the shown code.
		/// </summary>
		public PlayerIndex PlayerIndex;

		public PlayerController PlayerController;
		public PlayerController OpponentController;

		public MatchManager MatchManager;
		public LevelTouchControls LevelTouchControls;

		[SerializeField]
		private BaseSoccerBrain _activeBrain;

		[SerializeField]
		private FieldSide _fieldSide;

		[Header("Card Setup")]
		[SerializeField]
		private CardID _cardID;

		[SerializeField]
		private PlayerStats _originalPlayerStats;

		public bool ThinkingEnabled = true;

		public BaseSoccerBrain ActiveBrain { get { return _activeBrain; } protected set { _activeBrain = value; } }

		public FieldSide FieldSide { get { return _fieldSide; } set { _fieldSide = value; } }

		public CardID CardID { get { return _cardID; } private set { SetCardID(value); } }

		public PlayerStats OriginalPlayerStats { get { return _originalPlayerStats; } set { _originalPlayerStats = value; } }

		public PlayerStats PlayerStats
		{
			// The brain's override wins whenever it is non-null. For SoccerAIBrain that means only
			// while UseDynamicStats is true.
			get { return ActiveBrain != null && ActiveBrain.CustomPlayerStats != null ? ActiveBrain.CustomPlayerStats : _originalPlayerStats; }
		}
		private void OnDrawGizmos()
		{
			if (ActiveBrain != null)
			{
				ActiveBrain.DrawGizmos(this);
			}
		}

		private void OnDrawGizmosSelected()
		{
			if (ActiveBrain != null)
			{
				ActiveBrain.DrawGizmosSelected(this);
			}
		}

		public IPlayerControls PlayerControls
		{
			get { return Controls; }
		}

		public IPlayerStateProvider PlayerState
		{
			get { return PlayerController; }
		}

		public IPlayerStateProvider OpponentState
		{
			get { return OpponentController; }
		}

		/// <summary>
		/// Sets the card first so the original stats are loaded before the brain's Initialize can
		/// read them.
		/// </summary>
		public void Initialize(CardID cardID, BaseSoccerBrain brain, params object[] additionalData)
		{
			CardID = cardID;
			ActiveBrain = brain;
			ActiveBrain.Initialize(this, additionalData);
		}

		/// <summary>
		/// Unlike Initialize, keeps the current card and passes no additional data to the brain.
		/// </summary>
		public void SetBrain(BaseSoccerBrain brain)
		{
			ActiveBrain = brain;
			ActiveBrain.Initialize(this);
		}

		public void UpdateState(params object[] additionalData)
		{
			if (ActiveBrain != null)
			{
				ActiveBrain.UpdateState(this, additionalData);
			}
		}

		public void Think()
		{
			if (ThinkingEnabled && ActiveBrain != null)
			{
				ActiveBrain.Think(this);
			}
			else
			{
				// Clearing prevents the last brain decision from persisting while the player is
				// disabled or has no brain.
				Controls.Reset();
			}

			// Touch buttons are ORed in after the brain's write, so they add presses but never
			// cancel one. They work even when thinking is disabled.
			if (LevelTouchControls != null)
			{
				Controls.MoveLeft |= LevelTouchControls.LeftButton.IsDown;
				Controls.MoveRight |= LevelTouchControls.RightButton.IsDown;
				Controls.Jump |= LevelTouchControls.JumpButton.IsDown;
				Controls.Kick |= LevelTouchControls.KickButton.IsDown;
				Controls.Ability |= LevelTouchControls.AbilityButton.IsDown;
			}
		}

		private void SetCardID(CardID cardID)
		{
			_cardID = cardID;
			// Assigning a card always replaces the original stats with fresh base stats for that
			// card.
			_originalPlayerStats = PlayerStats.GetWithCurrentBaseStats(_cardID);
		}

		/// <summary>
		/// Serializable so the current actions show in the inspector, read-only.
		/// </summary>
		[System.Serializable]
		public class CurrentPlayerControls : IPlayerControls
		{
			[SerializeField]
			[DisableInInspector]
			private bool _leftAction;

			[SerializeField]
			[DisableInInspector]
			private bool _rightAction;

			[SerializeField]
			[DisableInInspector]
			private bool _kickAction;

			[SerializeField]
			[DisableInInspector]
			private bool _jumpAction;

			[SerializeField]
			[DisableInInspector]
			private bool _abilityAction;

			public bool MoveLeft { get { return _leftAction; } set { _leftAction = value; } }

			public bool MoveRight { get { return _rightAction; } set { _rightAction = value; } }

			public bool Jump { get { return _jumpAction; } set { _jumpAction = value; } }

			public bool Kick { get { return _kickAction; } set { _kickAction = value; } }

			public bool Ability { get { return _abilityAction; } set { _abilityAction = value; } }

			/// <summary>
			/// Overwrites all five actions at once, so a brain that calls it leaves no stale input
			/// from the previous tick.
			/// </summary>
			public void SetAll(bool moveLeft, bool moveRight, bool jump, bool kick, bool ability)
			{
				_leftAction = moveLeft;
				_rightAction = moveRight;
				_jumpAction = jump;
				_kickAction = kick;
				_abilityAction = ability;
			}

			public void Reset()
			{
				_leftAction = _rightAction = _jumpAction = _kickAction = _abilityAction = false;
			}
		}
	}
}
