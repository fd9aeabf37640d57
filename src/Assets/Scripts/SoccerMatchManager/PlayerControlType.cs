namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// Who plays a side of the match: the AI or the player on input channel 1.
    /// </summary>
    public enum PlayerControlType
    {
        AI,
        Channel1
    }
}
