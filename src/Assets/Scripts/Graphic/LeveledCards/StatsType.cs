namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// The fight stats of a card in a match, as abilities and effects change them.
    /// </summary>
    public enum StatsType
    {
        Damage,
        Armor,
        Shield,
        LifeDrain,
        Spike,
        Initiative,
        AttackType,
        DefensePriority,
        AttacksNum,
        TauntBreak,
        IgnoreTaunt,
        StealthHunter,
        Poison,
        Stun
    }
}
