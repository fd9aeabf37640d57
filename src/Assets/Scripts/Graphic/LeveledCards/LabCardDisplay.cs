/*
 * Extends CardDisplay with an activated state shown through two background objects, avatar show
 * and hide, and read access to the stored card ID. State changes are made through
 * Button.interactable, separately from the base Interactable property, which toggles
 * Button.enabled.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class LabCardDisplay : CardDisplay
    {
        public GameObject ActiveBg;
        public GameObject NonActiveBg;

        public bool Activated;

        /// <summary>
        /// Marks the card as active and blocks further clicks on its button. NonActiveBg is left as
        /// it was.
        /// </summary>
        public void SetToActive()
        {
            Activated = true;
            if (ActiveBg != null)
                ActiveBg.SetActive(true);
            if (Button != null)
                Button.interactable = false;
        }

        /// <summary>
        /// Clears the activated flag, hides both backgrounds and makes the button clickable again.
        /// </summary>
        public void SetToRegularBg()
        {
            Activated = false;

            if (NonActiveBg != null)
                NonActiveBg.SetActive(false);

            if (ActiveBg != null)
                ActiveBg.SetActive(false);

            if (Button != null)
                Button.interactable = true;
        }

        /// <summary>
        /// Shows the non-active background and blocks clicks, but leaves the Activated flag
        /// unchanged.
        /// </summary>
        public void DeactivateDisplay()
        {
            if (NonActiveBg != null)
                NonActiveBg.SetActive(true);

            if (Button != null)
                Button.interactable = false;
        }


        public void ShowPlayerAvatar()
        {
            if (AvatarController != null)
                AvatarController.gameObject.SetActive(true);
        }

        public void HidePlayerAvatar()
        {
            if (AvatarController != null)
                AvatarController.gameObject.SetActive(false);
        }

        /// <summary>
        /// Exposes the protected CurrentCardID, which is set through DisplayCard.
        /// </summary>
        public CardID GetCurrentCardId()
        {
            return CurrentCardID;
        }
    }
}
