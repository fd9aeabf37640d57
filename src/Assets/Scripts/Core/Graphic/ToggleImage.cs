using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// An image that shows one of two sprites: the on sprite or the off sprite.
    /// </summary>
    public class ToggleImage : MonoBehaviour
    {
        public Image Image;
        public Sprite OnSprite;
        public Sprite OffSprite;

        public bool State { get; private set; }

        protected virtual void Awake()
        {
            if (Image == null)
            {
                Image = GetComponent<Image>();
            }
        }

        public void SetState(bool state)
        {
            State = state;
            if (Image != null)
            {
                Image.sprite = state ? OnSprite : OffSprite;
            }
        }
    }
}
