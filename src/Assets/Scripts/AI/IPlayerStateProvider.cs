namespace Assets.Scripts.AI
{
    /// <summary>
    /// A player on the field as a brain sees it (its own or its opponent's).
    /// </summary>
    public interface IPlayerStateProvider
    {
    }
}
