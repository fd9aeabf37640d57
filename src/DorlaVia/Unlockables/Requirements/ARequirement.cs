namespace DorlaVia.Unlockables.Requirements
{
    /// <summary>
    /// A condition that unlocks something (an achievement, a reward) once it is met. A disabled
    /// requirement is left out.
    /// </summary>
    public abstract class ARequirement
    {
        public bool Enabled = true;

        public abstract bool Unlocked { get; }
    }
}
