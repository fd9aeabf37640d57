namespace Assets.Scripts.Objects.LeveledCards.Stats
{
    /// <summary>
    /// Something that carries a card's stats.
    /// </summary>
    public interface IPlayerStatsHolder
    {
        PlayerStats PlayerStats { get; }
    }
}
