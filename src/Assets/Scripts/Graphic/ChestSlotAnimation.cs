using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// The animation of a new chest arriving in its slot.
    /// </summary>
    public class ChestSlotAnimation : MonoBehaviour
    {
        public Image ChestImage;
        public Animator Animator;

        public void Animate(Sprite chestIcon)
        {
            ChestImage.sprite = chestIcon;
            if (Animator != null)
            {
                Animator.SetTrigger("Animate");
            }
        }
    }
}
