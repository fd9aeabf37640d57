/*
 * Lays season views out in a row when enabled. The container is widened to fit every view, and
 * each view's x position is set so the row is centred on the container.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class CampaignAlignment : MonoBehaviour
    {
        public SeasonView[] Views;
        public int ItemWidth = 1280;

        void OnEnable()
        {
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            float totalWidth = ItemWidth * Views.Length;

            // Only the width depends on the number of views; the height is always set to 10.
            rectTransform.sizeDelta = new Vector2(totalWidth, 10);
            // Starts half a row minus half an item left of centre. For three views 1280 wide the
            // total is 3840, giving x positions -1280, 0 and 1280.
            float itemPosX = -(totalWidth - ItemWidth) / 2;
            for (int i = 0; i < Views.Length; i++)
            {
                SeasonView view = Views[i];
                RectTransform viewTransform = view.GetComponent<RectTransform>();
                Vector2 position = viewTransform.anchoredPosition;
                position.x = itemPosX;
                viewTransform.anchoredPosition = position;


                itemPosX += ItemWidth;
            }
        }

        void OnDisable()
        {
            for (int i = 0; i < Views.Length; i++)
            {
            }
        }

        public void OnLeftClicked()
        {
        }

        public void OnRightClicked()
        {
        }
    }
}
