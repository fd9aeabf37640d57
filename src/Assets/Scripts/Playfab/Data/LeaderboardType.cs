namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// Names one of the Leaderboards' boards; none names no board.
    /// </summary>
    public enum LeaderboardType
    {
        Global,
        YourPos,
        Country,
        TournamentDaily,
        TournamentWeekly,
        TournamentMonthly,
        none
    }
}
