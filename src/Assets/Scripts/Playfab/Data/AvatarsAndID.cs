namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// A player avatar and its ID (Avatars.AvatarsForPlayers).
    /// </summary>
    [System.Serializable]
    public class AvatarsAndID
    {
    }
}
