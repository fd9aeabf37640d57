/*
 * Shows card-collection progress toward the next level, or a max-level state. SetupProgressBar
 * picks between a blue partial fill and a full green fill with an arrow, then writes the count.
 * SetProgressBarToMax swaps the count for the max label. Every image and text reference is
 * null-checked, so any of them may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardProgressBar : MonoBehaviour
    {
        public Image BlueFill;
        public Image CardsImg;
        public Image GreenFill;
        public Image GreenArrow;

        public TextMeshProUGUI CardsCount;
        public TextMeshProUGUI MaxText;

        void Start()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// GreenArrow and CardsImg are hidden only when GreenFill is assigned. Without GreenFill,
        /// they keep whatever state they had.
        /// </summary>
        public void SetProgressBarToMax()
        {
            if (BlueFill != null)
                BlueFill.gameObject.SetActive(false);
            if (GreenFill != null)
            {
                GreenFill.gameObject.SetActive(true);
                if (GreenArrow != null)
                    GreenArrow.gameObject.SetActive(false);
                if (CardsImg != null)
                    CardsImg.gameObject.SetActive(false);
            }

            if (CardsCount != null)
                CardsCount.gameObject.SetActive(false);
            if (MaxText != null)
                MaxText.gameObject.SetActive(true);
        }

        /// <summary>
        /// MaxText is hidden first so that a bar which was previously at max goes back to showing
        /// counts.
        /// </summary>
        public void SetupProgressBar(int cardsOwned, int cardsToNextLevel)
        {
            if (MaxText != null)
                MaxText.gameObject.SetActive(false);
            if (CardsCount != null)
                CardsCount.gameObject.SetActive(true);

            // Reaching or passing the requirement shows the green fill. For example, 12 owned with
            // 10 needed gives green with the arrow and the text "12/10". In this branch CardsImg
            // is not touched and keeps its previous state.
            if (cardsOwned >= cardsToNextLevel)
            {
                if (BlueFill != null)
                    BlueFill.gameObject.SetActive(false);
                if (GreenFill != null)
                    GreenFill.gameObject.SetActive(true);
                if (GreenArrow != null)
                    GreenArrow.gameObject.SetActive(true);
            }
            else
            {
                if (GreenFill != null)
                    GreenFill.gameObject.SetActive(false);
                if (BlueFill != null)
                {
                    BlueFill.gameObject.SetActive(true);
                    // Float division gives the fraction and the clamp limits it to 0..1. For
                    // example, 3 owned with 10 needed gives 0.3. A zero requirement with a
                    // non-negative count never reaches this line, because the check above sends it
                    // to the green branch.
                    BlueFill.fillAmount = Mathf.Clamp(((float) cardsOwned)/((float) cardsToNextLevel), 0f, 1f);
                    if (CardsImg != null)
                        CardsImg.gameObject.SetActive(true);
                }
                if (GreenArrow != null)
                    GreenArrow.gameObject.SetActive(false);
            }

            UpdateText(cardsOwned, cardsToNextLevel);
        }

        /// <summary>
        /// The count is written without clamping, so extra cards show as, for example, "12/10".
        /// </summary>
        private void UpdateText(int cardsOwned, int cardsToNextLevel)
        {
            if (CardsCount != null)
                CardsCount.text = cardsOwned + "/" + cardsToNextLevel;
        }
    }
}
