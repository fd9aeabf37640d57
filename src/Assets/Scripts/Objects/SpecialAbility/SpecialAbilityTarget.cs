namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// Whom an ability aims at. The game reads no value of it: each action picks its own targets.
    /// </summary>
    public enum SpecialAbilityTarget
    {
    }
}
