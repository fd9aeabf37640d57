using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// An image that shows OnSprite or OffSprite by its state.
    /// </summary>
    public class ToggleImage : MonoBehaviour
    {
        public Image Image;
        public Sprite OnSprite;
        public Sprite OffSprite;

        protected virtual void Awake()
        {
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }
        }

        public void SetState(bool state)
        {
            if (Image != null)
            {
                Image.sprite = state ? OnSprite : OffSprite;
            }
        }
    }
}
