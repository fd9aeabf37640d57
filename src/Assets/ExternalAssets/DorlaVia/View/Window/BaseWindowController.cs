using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Window
{
    /// <summary>
    /// The controller on a window's root. WindowManager initializes it once when the window is
    /// created, then prepares it with each opening's context, opens and closes it.
    /// </summary>
    public class BaseWindowController : MonoBehaviour
    {
        public bool CloseWindowOnBackPress = true;

        internal WindowDetail Detail;

        protected internal virtual void InitializeWindow()
        {
        }

        protected internal virtual void PrepareToOpenWindow(object context)
        {
        }

        protected internal virtual void OnWindowOpened()
        {
        }

        protected internal virtual void OnWindowClosed()
        {
        }

        /// <summary>
        /// By default the back key closes the window when CloseWindowOnBackPress is set.
        /// </summary>
        public virtual void OnBackKeyPress(out bool stopPropagation)
        {
            stopPropagation = CloseWindowOnBackPress;
            if (CloseWindowOnBackPress)
            {
                CloseWindow();
            }
        }

        public void PropagateBackKeyPress(out bool handled)
        {
            OnBackKeyPress(out handled);
        }

        public WindowDetail GetOpenedWindowDetail()
        {
            return Detail;
        }

        public void CloseWindow()
        {
            CloseWindow(null);
        }

        public void CloseWindow(object result)
        {
            if (Detail != null)
            {
                WindowManager.Instance.CloseWindow(Detail, result);
            }
        }
    }
}
