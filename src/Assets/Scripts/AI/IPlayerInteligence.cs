namespace Assets.Scripts.AI
{
    /// <summary>
    /// The player a brain thinks for; ABrain receives it in every call. The brain writes its
    /// decisions into PlayerControls.
    /// </summary>
    public interface IPlayerInteligence
    {
        IPlayerControls PlayerControls { get; }
    }
}
