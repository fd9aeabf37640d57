using System.Collections;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition
{
    /// <summary>
    /// Runs the screen transition: the old screen is captured when a change is prepared, the new one
    /// once it is shown, and the transition animates from one to the other on its own camera.
    /// </summary>
    public class TransitionManager : Singleton<TransitionManager>
    {
        public Camera TransitionCamera;
        public AScreenTransition Transition;

        public bool IsAnimating { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            if (Transition != null)
            {
                Transition.Initialize(this);
            }
        }

        /// <summary>
        /// Captures the screen that is about to be left and covers the view with it. The first
        /// screen has nothing to leave, so nothing is captured then.
        /// </summary>
        public void PrepareTransition(string lastScreenName, string nextScreenName)
        {
            if (Transition == null || lastScreenName == null)
                return;

            if (Transition.UsesScreenShot1)
            {
                Transition.ScreenShot1 = ScreenshotHelper.ToTexture();
            }
            Transition.ShowScreenOverlay();
        }

        /// <summary>
        /// Plays the prepared transition to its end. With animate false, or when no transition was
        /// prepared, it ends at once.
        /// </summary>
        public IEnumerator Animate(bool animate)
        {
            if (Transition == null || Transition.ScreenShot1 == null || !animate)
                yield break;

            if (Transition.UsesScreenShot2)
            {
                Transition.ScreenShot2 = ScreenshotHelper.ToTexture();
            }

            IsAnimating = true;
            Transition.OnTransitionComplete.AddListener(OnTransitionComplete);
            yield return Transition.StartTransition();
            while (IsAnimating)
            {
                yield return null;
            }
            Transition.ScreenShot1 = null;
        }

        private void OnTransitionComplete()
        {
            Transition.OnTransitionComplete.RemoveListener(OnTransitionComplete);
            IsAnimating = false;
        }
    }
}
