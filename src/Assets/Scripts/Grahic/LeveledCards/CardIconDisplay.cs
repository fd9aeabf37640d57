/*
 * Shows a card's head icon and level in one slot, or hides both when the slot is empty. Initialize
 * is the only entry point: it toggles visibility first, then fills the sprite and text.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Grahic.LeveledCards
{
    public class CardIconDisplay : MonoBehaviour
    {
        public Image HeadIcon;
        public TextMeshProUGUI LevelText;

        /// <summary>
        /// Passing CardID.None hides both elements and returns before any preset lookup. Any other
        /// ID turns them back on, takes the head sprite from the card definition held by the
        /// LeveledCardPresets singleton, and writes the level as plain text, so 7 shows as "7".
        /// </summary>
        public void Initialize(CardID cardID, int level)
        {
            if (cardID == CardID.None)
            {
                SetOccupied(false);
                return;
            }

            SetOccupied(true);
            UpdateCardIcon(global::DorlaVia.Utils.Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID));
            UpdateLevel(level);
        }

        /// <summary>
        /// The icon and the level text are always shown or hidden together.
        /// </summary>
        private void SetOccupied(bool isOccupied)
        {
            HeadIcon.gameObject.SetActive(isOccupied);
            LevelText.gameObject.SetActive(isOccupied);
        }

        private void UpdateLevel(int level)
        {
            LevelText.text = level.ToString();
        }

        private void UpdateCardIcon(CardDefinition cardDef)
        {
            HeadIcon.sprite = cardDef.AvatarDefinition.HeadSprite;
        }
    }
}
