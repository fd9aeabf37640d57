using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// A player avatar and its ID (Avatars.AvatarsForPlayers).
    /// </summary>
    [System.Serializable]
    public class AvatarsAndID
    {
        public CardID ID;
        public PlayerAvatarDefinition Avatar;
    }
}
