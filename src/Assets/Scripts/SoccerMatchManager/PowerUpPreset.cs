/*
 * Asset holding a list of effects, with a static helper that picks one at random using each
 * effect's ProbabilityWeight as its relative weight.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.PowerUp;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    [CreateAssetMenu(fileName = "PowerUpPreset", menuName = "DorlaVia/Presets/PowerUp Preset")]
    public class PowerUpPreset : ScriptableObject
    {
        public List<Effect> Effects;

        public static Effect PickEffect(List<Effect> effects)
        {
            // The weights array follows the list's order, so the returned index maps straight back
            // to an effect.
            float[] weights = new float[effects.Count];

            for (int i = 0; i < effects.Count; i++)
            {
                weights[i] = effects[i].ProbabilityWeight;
            }

            int index = MathHelper.RandomWeighted(weights);
            // A negative index from RandomWeighted yields null.
            if (index < 0) return null;

            return effects[index];
        }
    }
}
