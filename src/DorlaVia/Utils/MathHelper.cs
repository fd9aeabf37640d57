using UnityEngine;

namespace DorlaVia.Utils
{
    public static class MathHelper
    {
        /// <summary>
        /// Clamps a value into 0..1.
        /// </summary>
        public static float Saturate(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }
    
        /// <summary>
        /// A random whole number from min to max, both included.
        /// </summary>
        public static int RandomRange(int min, int max)
        {
            return Random.Range(min, max + 1);
        }

        /// <summary>
        /// Picks an index with a chance proportional to its weight, or -1 when no weight is above 0.
        /// </summary>
        public static int RandomWeighted(float[] weights)
        {
            float total = 0f;
            foreach (var weight in weights)
            {
                total += Mathf.Max(0f, weight);
            }
            if (total <= 0f)
                return -1;

            float pick = Random.Range(0f, total);
            for (int i = 0; i < weights.Length; i++)
            {
                pick -= Mathf.Max(0f, weights[i]);
                if (pick < 0f && weights[i] > 0f)
                    return i;
            }
            return System.Array.FindLastIndex(weights, w => w > 0f);
        }
    }
}
