/*
 * Copies the head, body and hand sprites from an avatar definition onto one or both views, a UI
 * Image view and a SpriteRenderer view, so the same avatar can appear in either.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards.Player
{
    public class PlayerAvatarController : MonoBehaviour
    {
        public PlayerAvatarImageView ImageView;

        public PlayerAvatarSpriteView SpriteView;

        /// <summary>
        /// Fills each view that is present. Both hands get the same HandSprite, and a missing
        /// definition, view or body part is skipped without error, so a partly set-up prefab still
        /// works.
        /// </summary>
        public void SetPlayer(PlayerAvatarDefinition playerAvatarDefinition)
        {
            if (ImageView != null && playerAvatarDefinition != null)
            {
                if (ImageView.Head != null)
                {
                    ImageView.Head.sprite = playerAvatarDefinition.HeadSprite;
                }
                if (ImageView.Body != null)
                {
                    ImageView.Body.sprite = playerAvatarDefinition.BodySprite;
                }
                if (ImageView.LeftHand != null)
                {
                    ImageView.LeftHand.sprite = playerAvatarDefinition.HandSprite;
                }
                if (ImageView.RightHand != null)
                {
                    ImageView.RightHand.sprite = playerAvatarDefinition.HandSprite;
                }
            }
            if (SpriteView != null && playerAvatarDefinition != null)
            {
                if (SpriteView.Head != null)
                {
                    SpriteView.Head.sprite = playerAvatarDefinition.HeadSprite;
                }
                if (SpriteView.Body != null)
                {
                    SpriteView.Body.sprite = playerAvatarDefinition.BodySprite;
                }
                if (SpriteView.LeftHand != null)
                {
                    SpriteView.LeftHand.sprite = playerAvatarDefinition.HandSprite;
                }
                if (SpriteView.RightHand != null)
                {
                    SpriteView.RightHand.sprite = playerAvatarDefinition.HandSprite;
                }
            }
        }
    }
}
