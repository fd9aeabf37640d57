using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    /// <summary>
    /// The object an ability spawns for one effect.
    /// </summary>
    [System.Serializable]
    public class AbilityEffectsPrefabs
    {
        public AbilityEffectsTypes effect;
        public GameObject objSpawn;
    }
}
