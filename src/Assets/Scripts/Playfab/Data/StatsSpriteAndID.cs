using Assets.Scripts.Graphic.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// A stat's sprite and its ID (Avatars.StatsSprites).
    /// </summary>
    [System.Serializable]
    public class StatsSpriteAndID
    {
        public StatsType StatID;
        public Sprite Image;
    }
}
