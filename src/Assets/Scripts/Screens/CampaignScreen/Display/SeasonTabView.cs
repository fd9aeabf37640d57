/*
 * Tab for a season showing locked, unlocked or completed artwork. A selected tab is scaled up by
 * 1.2, and the tab exposes its anchored x position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class SeasonTabView : MonoBehaviour
    {
        public enum State
        {
            Locked,
            Unlocked,
            Completed
        };

        public Button Button;
        public Image Background;
        public Image StatusImage;

        [Space(5)]
        public Sprite LockedBackground;
        public Sprite UnlockedBackground;
        public Sprite CompletedBackground;

        [Space(5)]
        public Sprite LockedIcon;
        public Sprite CompletedIcon;

        private RectTransform _rectTransform;

        /// <summary>
        /// Locked disables the button and shows the lock icon. Unlocked hides the status icon.
        /// Completed shows the completed icon with the button enabled. Any unassigned reference is
        /// simply skipped.
        /// </summary>
        public void SetState(State state)
        {
            switch (state)
            {
                case State.Locked:
                    if (Background != null)
                        Background.sprite = LockedBackground;
                    if (StatusImage != null)
                    {
                        StatusImage.enabled = true;
                        StatusImage.sprite = LockedIcon;
                    }
                    if (Button != null)
                        Button.enabled = false;
                    break;

                case State.Unlocked:
                    if (Background != null)
                        Background.sprite = UnlockedBackground;
                    if (StatusImage != null)
                    {
                        StatusImage.enabled = false;
                    }
                    if (Button != null)
                        Button.enabled = true;
                    break;

                case State.Completed:
                    if (Background != null)
                        Background.sprite = CompletedBackground;
                    if (StatusImage != null)
                    {
                        StatusImage.enabled = true;
                        StatusImage.sprite = CompletedIcon;
                    }
                    if (Button != null)
                        Button.enabled = true;
                    break;
            }
        }

        public void SetSelected(bool selected)
        {
            // The RectTransform is cached on first use here. GetLocalX reads the cache without
            // fetching it, so SetSelected must have run at least once before GetLocalX is called.
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            if (selected)
            {
                // Scales x and y by 1.2 and leaves z at 1; deselecting restores unit scale.
                _rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            }
            else
            {
                _rectTransform.localScale = Vector3.one;
            }
        }

        public float GetLocalX()
        {
            return _rectTransform.anchoredPosition.x;
        }
    }
}
