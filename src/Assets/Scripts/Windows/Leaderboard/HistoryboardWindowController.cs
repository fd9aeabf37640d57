/*
 * Drives the match history window: the close button closes it, and the scroll view stays disabled
 * while the window prepares to open and after it closes. Scrolling is enabled again once opening
 * finishes, and a screen-view event is then logged to Firebase.
 */
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.ExternalAssets.DorlaVia.View.Window;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class HistoryboardWindowController : PuppetBaseWindowController
    {

        public Button CloseButton;
        public ScrollRect Scroller;

        /// <summary>
        /// The close listener is added on enable and removed on disable, so it is never attached
        /// twice.
        /// </summary>
        private void OnEnable()
        {
            if (CloseButton != null)
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
        }

        private void OnDisable()
        {
            if (CloseButton != null)
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            Scroller.enabled = false;
        }

        protected internal override void OnWindowOpened()
        {
            Scroller.enabled = true;
            FirebaseManager.LogNewScreen(WindowID.MatchHistoryWindow.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        protected internal override void OnWindowClosed()
        {
            Scroller.enabled = false;
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }
    }
}
