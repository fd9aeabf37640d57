namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// The grade of a chest within its ChestID: Undefined stands for none.
    /// </summary>
    public enum ChestSecondaryID
    {
        Undefined,
        Worst
    }
}
