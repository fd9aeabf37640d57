using System;

namespace Assets.Scripts.Objects.PowerUp
{
    /// <summary>
    /// A power-up effect; PowerUpPreset.PickEffect draws effects in proportion to their weights.
    /// </summary>
    [Serializable]
    public class Effect
    {
        public float ProbabilityWeight = 1f;
    }
}
