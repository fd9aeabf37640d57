/*
 * Lists five ability kinds. None is 0, so a default value means no ability.
 */
namespace Assets.Scripts.Objects.Ability
{
    public enum AbilityType
    {
        None,
        Boot,
        Farts,
        Boxer,
        ScorpionMagnet
    }
}
