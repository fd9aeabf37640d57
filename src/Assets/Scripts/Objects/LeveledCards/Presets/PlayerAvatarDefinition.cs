/*
 * Serializable bundle of five sprites for one player: head, body, hand, ability and active
 * ability.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    [System.Serializable]
    public class PlayerAvatarDefinition
    {
        public Sprite HeadSprite;
        public Sprite BodySprite;
        public Sprite HandSprite;
        public Sprite AbilitySprite;
        public Sprite ActiveAbilitySprite;
    }
}
