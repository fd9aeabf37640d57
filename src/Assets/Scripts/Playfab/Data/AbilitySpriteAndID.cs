namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// An ability's sprite and its ID (Avatars.AbilitiesSprites).
    /// </summary>
    [System.Serializable]
    public class AbilitySpriteAndID
    {
    }
}
