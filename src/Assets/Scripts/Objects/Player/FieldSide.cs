namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// The half of the field a player defends.
    /// </summary>
    public enum FieldSide
    {
        Left,
        Right
    }
}
