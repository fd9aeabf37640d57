namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// What changed in the player's data of a card (Card.OnPlayerChange).
    /// </summary>
    public enum CardChangeType
    {
        Owned,
        Amount,
        Level,
        NewState
    }
}
