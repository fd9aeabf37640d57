/*
 * Holds the SpriteRenderer slots for an avatar's head, body and two hands.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards.Player
{
    public class PlayerAvatarSpriteView : MonoBehaviour
    {
        public SpriteRenderer Head;

        public SpriteRenderer Body;

        public SpriteRenderer LeftHand;

        public SpriteRenderer RightHand;
    }
}
