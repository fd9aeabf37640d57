namespace Assets.Scripts.Objects.LevelObjects
{
    /// <summary>
    /// Objects a match or an arena can place on the pitch.
    /// </summary>
    public enum LevelObjectID
    {
        Undefined
    }
}
