using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Screens;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Windows.Extensions
{
    /// <summary>
    /// Base of the game's windows: a close that runs an action afterwards, and game events that
    /// windows send on to the windows below them and to the screen.
    /// </summary>
    public abstract class PuppetBaseWindowController : BaseWindowController
    {
        protected virtual void Awake()
        {
        }

        /// <summary>
        /// An event sent on from a window above. By default the window does not handle it and lets
        /// it go on.
        /// </summary>
        public virtual void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = false;
        }

        /// <summary>
        /// Closes the window with its result, then runs afterClosed.
        /// </summary>
        public void CloseWindow(object result, Action afterClosed)
        {
            CloseWindow(result);
            if (afterClosed != null)
            {
                afterClosed();
            }
        }

        /// <summary>
        /// Sends the event to the parent windows, nearest first, then (when toScreen is set) to the
        /// active screen, until one of them stops it.
        /// </summary>
        protected void PropagateGameEvent(string eventID, bool toScreen, object param = null)
        {
            bool stopPropagation = false;
            var detail = GetOpenedWindowDetail();
            for (var parent = detail != null ? detail.Parent : null; parent != null && !stopPropagation; parent = parent.Parent)
            {
                var window = parent.WindowController as PuppetBaseWindowController;
                if (window != null)
                {
                    window.OnGameEvent(eventID, out stopPropagation, param);
                }
            }

            if (!stopPropagation && toScreen && Core.Game.Instance != null && ScreenMgr != null)
            {
                var screen = ScreenMgr.ActiveSceneController as PuppetBaseScreenController;
                if (screen != null)
                {
                    screen.OnGameEvent(eventID, out stopPropagation, param);
                }
            }
        }
    }
}
