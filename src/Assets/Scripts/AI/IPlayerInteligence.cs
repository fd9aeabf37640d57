namespace Assets.Scripts.AI
{
    /// <summary>
    /// The player a brain thinks for; ABrain receives it in every call.
    /// </summary>
    public interface IPlayerInteligence
    {
    }
}
