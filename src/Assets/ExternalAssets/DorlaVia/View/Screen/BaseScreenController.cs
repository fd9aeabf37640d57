using System.Collections.Generic;
using DorlaVia.View.Event;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Screen
{
    /// <summary>
    /// The controller on a screen scene's root. ScreenManager drives it through the screen's life:
    /// initialized once loaded, prepared with the change's parameters, opened, focused or occluded
    /// while windows come and go, and closed.
    /// </summary>
    public class BaseScreenController : MonoBehaviour
    {
        protected readonly List<ViewEventBehaviour> ChildViews = new List<ViewEventBehaviour>();

        public bool HasFocus { get; private set; }
        public bool IsOccluded { get; private set; }

        public virtual void InitializeScreen()
        {
        }

        /// <summary>
        /// Shows or hides the whole screen scene.
        /// </summary>
        public virtual void SetActivated(bool activated)
        {
            foreach (var root in gameObject.scene.GetRootGameObjects())
            {
                root.SetActive(activated);
            }
        }

        public virtual void PrepareScreen(object[] paramList)
        {
        }

        public virtual void OnScreenOpened()
        {
        }

        public virtual void OnScreenClosing()
        {
        }

        public virtual void SetFocus(bool focus)
        {
            HasFocus = focus;
        }

        public virtual void SetOccluded(bool occluded)
        {
            IsOccluded = occluded;
        }

        public void AddChildView(ViewEventBehaviour view)
        {
            if (view != null && !ChildViews.Contains(view))
            {
                ChildViews.Add(view);
            }
        }

        public void RemoveChildView(ViewEventBehaviour view)
        {
            ChildViews.Remove(view);
        }
    }
}
