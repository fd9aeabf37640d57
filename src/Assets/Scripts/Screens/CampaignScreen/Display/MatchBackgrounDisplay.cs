/*
 * Chooses a match tile's background sprite and trail colour from three serialized states: latest,
 * locked and star count. Every setter stores its value and recomputes both visuals at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class MatchBackgrounDisplay : MonoBehaviour
    {
        public Image Image;
        public Sprite LockedSprite;
        public Sprite UnlockedSprite;
        public Sprite BronzeSprite;
        public Sprite SilveSprite;
        public Sprite GoldSprite;
        public Sprite LatestSprite;
        public Image TrailPoints;
        public Color ColorUnlocked;
        public Color ColorLocked;
        public Color ColorLatest;

        /// <summary>
        /// Each setter redraws immediately, so setting several states in a row redraws once per
        /// call. In this class the serialized values only reach the image when a setter runs.
        /// </summary>
        [SerializeField]
        private bool _isLocked;
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                _isLocked = value;
                UpdateImage();
            }
        }

        [SerializeField]
        private bool _isLatest;
        public bool IsLatest
        {
            get
            {
                return _isLatest;
            }
            set
            {
                _isLatest = value;
                UpdateImage();
            }
        }

        [SerializeField]
        private int _stars;
        public int Stars
        {
            get
            {
                return _stars;
            }
            set
            {
                _stars = value;
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            if(Image != null)
            {
                // Latest overrides everything, then the star count, then the lock state. For
                // example, Stars 2 while locked shows the silver sprite, and Stars 0 while
                // unlocked shows the unlocked sprite.
                if (IsLatest) Image.sprite = LatestSprite;
                else
                {
                    if (Stars == 0)
                    {
                        Image.sprite = IsLocked ? LockedSprite : UnlockedSprite;
                    }
                    else
                    {
                        switch (Stars)
                        {
                            case 1:
                                Image.sprite = BronzeSprite;
                                break;
                            case 2:
                                Image.sprite = SilveSprite;
                                break;
                            case 3:
                                Image.sprite = GoldSprite;
                                break;
                            // A star count outside 0 to 3, negatives included, falls back to the
                            // locked sprite.
                            default:
                                Image.sprite = LockedSprite;
                                break;
                        }
                    }
                }
            }
            if (TrailPoints != null)
            {
                // The trail ignores stars. It is coloured by latest first, then by locked or
                // unlocked.
                if (IsLatest) TrailPoints.color = ColorLatest;
                else TrailPoints.color = IsLocked ? ColorLocked : ColorUnlocked;
            }
        }
    }
}
