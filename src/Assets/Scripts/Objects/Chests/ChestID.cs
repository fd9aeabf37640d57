namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// Which chest: Undefined stands for no chest.
    /// </summary>
    public enum ChestID
    {
        Undefined,
        Tutorial,
        Free,
        Skull
    }
}
