namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// How a card shows in the album: owned (Active, or InTeam when it plays in the team), found
    /// but not owned (NonActive), or not yet available (Locked).
    /// </summary>
    public enum CardState
    {
        Locked,
        NonActive,
        Active,
        InTeam
    }
}
