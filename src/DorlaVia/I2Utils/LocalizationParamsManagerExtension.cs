/*
 * Provides an extension that makes a LocalizationParamsManager's object active in the hierarchy by
 * activating it and each inactive ancestor.
 */
using UnityEngine;
using I2.Loc;

namespace DorlaVia.I2Utils
{
    public static class LocalizationParamsManagerExtension
    {
        /// <summary>
        /// Ensures that all the parents of this object are active.
        /// </summary>
        /// <param name="paramsManager">Params manager to ensure is enabled</param>
        public static void EnsureEnabled(this LocalizationParamsManager paramsManager)
        {
            // Walks upward starting from the object itself. Once a node is active in the
            // hierarchy, every ancestor is too, so the loop stops there. For inactive A > active B
            // > inactive C, C and A are activated and B is left alone.
            for (Transform child = paramsManager.transform; child != null; child = child.parent)
            {
                GameObject go = child.gameObject;
                if (go.activeInHierarchy)
                    break;

                if (!go.activeSelf)
                    child.gameObject.SetActive(true);
            }
        }
    }
}
