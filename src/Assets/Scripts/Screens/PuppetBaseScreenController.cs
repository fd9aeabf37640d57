using Assets.ExternalAssets.DorlaVia.View.Screen;

namespace Assets.Scripts.Screens
{
    /// <summary>
    /// Base of the game's screens. It turns the screen manager's calls into the game's hooks:
    /// OnScreenReady once the screen is open, OnScreenFocusChange when windows take or give back
    /// the focus, OnScreenActivationChange when the screen is shown or hidden, and OnGameEvent for
    /// the events that windows propagate to the screen.
    /// </summary>
    public class PuppetBaseScreenController : BaseScreenController
    {
        public override void OnScreenOpened()
        {
            base.OnScreenOpened();
            OnScreenReady();
        }

        public override void SetFocus(bool focus)
        {
            base.SetFocus(focus);
            OnScreenFocusChange(focus);
        }

        public override void SetActivated(bool activated)
        {
            base.SetActivated(activated);
            OnScreenActivationChange(activated);
        }

        public virtual void OnScreenReady()
        {
        }

        /// <summary>
        /// The screen was shown (opened) or hidden (left for another screen).
        /// </summary>
        public virtual void OnScreenActivationChange(bool activated)
        {
        }

        public virtual void OnScreenFocusChange(bool hasFocus)
        {
        }

        /// <summary>
        /// An event a window propagates to the screen. By default the screen does not handle it
        /// and lets it go on.
        /// </summary>
        public virtual void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = false;
        }
    }
}
