using Assets.Scripts.Objects.SpecialAbility;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// An ability's sprite and its ID (Avatars.AbilitiesSprites).
    /// </summary>
    [System.Serializable]
    public class AbilitySpriteAndID
    {
        public SpecialAbilityAction AbilityID;
        public Sprite Image;
    }
}
