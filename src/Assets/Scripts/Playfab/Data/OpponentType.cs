namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// Whom a league match is played against: another player's team or a boss.
    /// </summary>
    public enum OpponentType
    {
        Player,
        Boss
    }
}
