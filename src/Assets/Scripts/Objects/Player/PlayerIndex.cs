namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Which of the two players of a soccer-mode match.
    /// </summary>
    public enum PlayerIndex
    {
        Player1,
        Player2
    }
}
