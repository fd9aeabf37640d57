/*
 * Adds to every brain an optional stats override, which the player component prefers over the
 * card's original stats.
 */
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.Player;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.AI.Soccer
{
	public abstract class BaseSoccerBrain : ABrain
	{
		public virtual PlayerStats CustomPlayerStats { get; protected set; }
	}
}
