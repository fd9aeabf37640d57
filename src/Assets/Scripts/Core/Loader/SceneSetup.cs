/*
 * Per-scene options that both loaders read when loading, activating, unloading and weighting
 * progress.
 */
using UnityEngine;
using DorlaVia.I2Utils;

namespace Assets.Scripts.Core.Loader
{
    [System.Serializable]
    public class SceneSetup
    {
        public string SceneName;
        public bool SetActiveOnLoad = true;
        public bool UnloadAfterActivation;
        public bool WaitForUnloadToComplete;
        public bool WaitForPlayfabInitialization;
        public bool Disabled;
        public I2TermSelector LoadingPhaseTerm;

        /// <summary>
        /// Relative, not a percent: weights 1 and 3 give shares of 25% and 75%.
        /// </summary>
        public float LoadPercentageWeight = 1f;
    }
}
