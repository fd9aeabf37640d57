/*
 * Serializable data for one ability: its type, cooldown, strength, duration and whether it affects
 * the user, plus prefabs and a button sprite. GetEffectObject returns the spawn object registered
 * for an effect type, or null when there is none.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Scripts.Objects.Ability
{
	[System.Serializable]
	public class Ability
	{
		public AbilityType Type;
		public float CoolDown;
		public float BaseEffectStrength;
		public float Duration;
		public bool SelfEffect;
		
		internal List<AbilityEffectsPrefabs> EffectsPrefabs;
		public GameObject AbilityPrefab;
		public Sprite ButtonSprite;

		public Ability(AbilityType type = AbilityType.None, float coolDown = 15, float baseEffectStrength = 0, float duration = 0, bool selfEffect = false)
		{
			Type = type;
			CoolDown = coolDown;
			Duration = duration;
			BaseEffectStrength = baseEffectStrength;
			SelfEffect = selfEffect;
		}

		public GameObject GetEffectObject(AbilityEffectsTypes effect)
		{
			int idx = EffectsPrefabs.FindIndex(x => x.effect == effect);
			if (idx != -1)
				return EffectsPrefabs[idx].objSpawn;
			return null;
		}
	}
}
