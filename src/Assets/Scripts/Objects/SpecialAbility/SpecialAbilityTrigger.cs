namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// What sets an ability off. The game reads no value of it: each action registers on the card
    /// signals it needs itself.
    /// </summary>
    public enum SpecialAbilityTrigger
    {
    }
}
