namespace Assets.Scripts.AI
{
    /// <summary>
    /// The actions a brain asks of its player this frame.
    /// </summary>
    public interface IPlayerControls
    {
        void SetAll(bool moveLeft, bool moveRight, bool jump, bool kick, bool ability);
    }
}
