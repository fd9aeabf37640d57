/*
 * Computer-controlled soccer brain stored as an asset, holding tuning values for behaviour choice,
 * field limits, dynamic difficulty and ability use. Think throttles its work. It runs the advanced
 * logic and, if allowed, the ability decision once per cycle of AdvancedLogicTicks + 1 calls. It
 * runs the per-tick update on every call. Runtime values such as the tick counter and current
 * behaviour live in the asset itself, so players given the same asset instance share them.
 */
using System;
using System.Linq;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.Player;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using Math = System.Math;

namespace Assets.Scripts.AI.Soccer
{
	[CreateAssetMenu(fileName = "SoccerAIBrain", menuName = "DorlaVia/PlayerAI/Soccer AI Brain")]
	public class SoccerAIBrain : BaseSoccerBrain
	{
		/// <summary>
		/// Created per instance with the default time-based seed.
		/// </summary>
		private System.Random LocalRandom = new System.Random();

		[Header("Main Settings")]
		public bool EnableBehaviourSwitching = true;

		public bool UseDynamicStats = true;

		public bool AllowAbilityUse = true;

		public float QuickSpeedPrecissionModifier = 0.15f;

		[Header("Advanced logic")]
		public int AdvancedLogicTicks = 20;

		[Tooltip("LobOffset defines offset from player in y axis and is used in decision making with bal trajectory data. When the highest point of ball trajectory is higher than player y position plus LobOffset, then the player reacts defensively")]
		public float LobOffset = 1.3f;

		[Header("Playing Field Settings")]
		public float MaxOffsetFromMiddleOwnSide = 4.5f;

		public float MaxOffsetFromMiddleOpponentSide = 3.7f;

		public float ImmediateDefendSwitchDistance = 0.7f;

		public float ImmediateDefendOffsetFromNet = 0.2f;

		[Header("Dynamic stats")]
		public float OneGoalDifferenceModificator = 0.1f;

		/// <summary>
		/// Marked read-only in the inspector.
		/// </summary>
		[DisableInInspector]
		public float CurrentDynamicHandicap;

		[SerializeField]
		[DisableInInspector]
		private float _dynamicJumpChanceMod = 1f;

		[SerializeField]
		[DisableInInspector]
		private float _dynamicKickChanceMod = 1f;

		[Header("Ability Settings")]
		public float ScorpionMagnetSafeDistance = 3f;

		public float FartsSafeDistance = 7f;

		public float BrankaSafeDistance = 1.5f;

		/// <summary>
		/// Returned as the stats override only while UseDynamicStats is true.
		/// </summary>
		[SerializeField]
		[DisableInInspector]
		private PlayerStats _customPlayerStats;

		[Header("Handicap from scale")]
		public float explicitJumpHandicap = 1f;
		public float explicitKickHandicap = 1f;

		public Behaviour EffectBehaviourOverride;

		public Behaviour AdvancedBehaviourOverride;
		/// <summary>
		/// Starts as None until a behaviour is chosen.
		/// </summary>
		public Behaviour ActiveBehaviour = Behaviour.None;

		public ImmediateDecision ActiveDecision = ImmediateDecision.None;

		[Header("Behaviours")]
		public Behaviour ExplicitBehaviour = Behaviour.Defensive;

		[Header("AISetups")]
		public AISetup DefensiveAISetup = new AISetup();

		public AISetup OffensiveAISetup = new AISetup();

		public AISetup MixedAISetup = new AISetup();

		public AISetup CurrentAISetup = new AISetup();

		private AIPreset _aiPreset = AIPreset.Default();

		private int _qualityDifference = 0;

		private float _minX;
		private float _maxX;
		private float _deltaX;

		private float _minReactX;
		private float _maxReactX;
		private float _deltaReactX;

		private float _currentIdleX = 0;

		private int _advancedUpdateCounter;

		public AIPreset AIPreset
		{
			get { return _aiPreset; }
		}

		public int QualityDifference
		{
			get
			{
				return _qualityDifference;
			}
		}

		public override PlayerStats CustomPlayerStats
		{
			get
			{
				// Returning null makes SoccerPlayerInteligence fall back to the card's original
				// stats.
				return UseDynamicStats ? _customPlayerStats : null;
			}
			protected set
			{
				_customPlayerStats = value;
			}
		}

		public enum Behaviour
		{
			None,
			Offensive,
			Defensive
		}

		public enum ImmediateDecision
		{
			None,
			Defend,
			DefendInGoal
		}

		public override void Initialize(IPlayerInteligence playerInteligence, params object[] additionalData)
		{
		}

		public override void UpdateState(IPlayerInteligence playerInteligence, params object[] additionalData)
		{

		}

		public override void Think(IPlayerInteligence playerInteligence, params object[] additionalData)
		{
			// The counter starts at 0, so the first call drops it to -1 and runs the advanced
			// branch at once. With the default 20 ticks it then runs again every 21st call.
			_advancedUpdateCounter--;
			if (_advancedUpdateCounter < 0)
			{
				_advancedUpdateCounter = AdvancedLogicTicks;
				UpdateAdvancedAI(playerInteligence, additionalData);

				// Ability decisions share the advanced cadence rather than running every tick.
				if (AllowAbilityUse)
				{
					UpdateAbilityAction(playerInteligence);
				}
			}
			// Runs on every call, after any advanced update in the same tick, so it sees that
			// update's results.
			UpdateAI(playerInteligence);
		}

		public override void DrawGizmos(IPlayerInteligence playerInteligence, params object[] additionalData)
		{
			base.DrawGizmos(playerInteligence, additionalData);
		}

		private void UpdateAdvancedAI(IPlayerInteligence playerInteligence, params object[] additionalData)
		{
		}

		public void SetBehaviour(IPlayerInteligence playerInteligence, Behaviour behaviour)
		{
		}

		private void SetQualityDifference(int value, IPlayerInteligence playerInteligence)
		{
		}

		private void SetAIPreset(AIPreset preset, IPlayerInteligence playerInteligence)
		{
		}

		private void UpdateDynamicStats(IPlayerInteligence playerInteligence)
		{
		}

		public void UpdateDistances(IPlayerInteligence playerInteligence)
		{
		}

		private void UpdateAI(IPlayerInteligence playerInteligence)
		{
		}

		private void UpdateAbilityAction(IPlayerInteligence playerInteligence)
		{
		}
	}
}
