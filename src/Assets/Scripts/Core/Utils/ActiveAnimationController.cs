using UnityEngine;

namespace Assets.Scripts.Core.Utils
{
    /// <summary>
    /// Plays the "ready" animation of a button (a chest that can be opened or claimed) while it is
    /// active.
    /// </summary>
    public class ActiveAnimationController : MonoBehaviour
    {
        public Animator Animator;

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (Animator != null)
                {
                    Animator.SetBool("Active", value);
                }
            }
        }
    }
}
