using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// The chests a won match may drop, each with a weight relative to the others.
    /// </summary>
    [Serializable]
    public class RandomChestDefinition
    {
        public List<ChestProbability> Chests = new List<ChestProbability>();

        /// <summary>
        /// Picks an entry with a chance in proportion to its weight; null when no entry has a
        /// positive weight.
        /// </summary>
        public ChestProbability PickChest()
        {
            float total = 0f;
            foreach (ChestProbability chest in Chests)
            {
                total += Mathf.Max(chest.Weight, 0f);
            }

            if (total <= 0f)
            {
                return null;
            }

            float pick = UnityEngine.Random.Range(0f, total);
            ChestProbability picked = null;
            foreach (ChestProbability chest in Chests)
            {
                if (chest.Weight <= 0f)
                {
                    continue;
                }

                picked = chest;
                pick -= chest.Weight;
                if (pick < 0f)
                {
                    break;
                }
            }

            return picked;
        }
    }
}
