namespace DorlaVia.Unlockables.Requirements
{
    /// <summary>
    /// A requirement met when its source's value reaches RequiredValue.
    /// </summary>
    public abstract class AIntRequirement : ARequirement
    {
        public int RequiredValue;

        public abstract int SourceValue { get; }

        public override bool Unlocked
        {
            get { return SourceValue >= RequiredValue; }
        }
    }
}
