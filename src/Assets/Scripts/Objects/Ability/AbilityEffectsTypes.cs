namespace Assets.Scripts.Objects.Ability
{
    /// <summary>
    /// The effects an ability can spawn (Ability.GetEffectObject).
    /// </summary>
    public enum AbilityEffectsTypes
    {
    }
}
