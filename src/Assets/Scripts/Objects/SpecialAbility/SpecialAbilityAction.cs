namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// The kind of a card's special ability; SpecialAbility builds the matching action class. The
    /// server names abilities by these names (matched ignoring case), so None must stay 0.
    /// </summary>
    public enum SpecialAbilityAction
    {
        None,
        Aim,
        BattleCry,
        Berseker,
        CallOfDuty,
        Critical,
        Curse,
        Defense,
        DefenseStand,
        Nightmare,
        FirstAid,
        AllHeal,
        Grow,
        Heal,
        HeavenGate,
        Charge,
        Kamikaze,
        Poison,
        Revive,
        Sacrfice,
        Weakness,
        Stun,
        Explosion,
        Shoot,
        Antidote,
        SpeedUp,
        SpeedDown,
        GassCloud,
        Cleanse
    }
}
