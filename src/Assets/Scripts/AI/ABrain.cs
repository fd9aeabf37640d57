/*
 * Abstract ScriptableObject base for player brains: subclasses must set up and decide each tick,
 * while state updates and editor gizmo drawing default to doing nothing. The extra data array is
 * passed through untyped.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.AI
{
	public abstract class ABrain : ScriptableObject
	{
		public abstract void Initialize(IPlayerInteligence playerInteligence, params object[] additionalData);

		public abstract void Think(IPlayerInteligence playerInteligence, params object[] additionalData);

		public virtual void UpdateState(IPlayerInteligence playerInteligence, params object[] additionalData) { }

		public virtual void DrawGizmos(IPlayerInteligence playerInteligence, params object[] additionalData) { }

		public virtual void DrawGizmosSelected(IPlayerInteligence playerInteligence, params object[] additionalData) { }
	}
}
