using System;
using Assets.Scripts.Core;
using Assets.Scripts.Windows;

namespace Assets.ExternalAssets.DorlaVia.View.Window
{
    /// <summary>
    /// One opening of a window: its ID, controller, parent, context and state. OnClosed is raised
    /// with the window's result when it closes.
    /// </summary>
    public class WindowDetail
    {
        public enum WindowState
        {
            Opened,
            Closed
        }

        public WindowID WindowId { get; private set; }
        public BaseWindowController WindowController { get; private set; }
        public WindowDetail Parent { get; private set; }
        public object Context { get; private set; }
        public WindowState State { get; internal set; }

        public event Action<WindowDetail, object> OnClosed;

        public WindowDetail(WindowID windowId, BaseWindowController windowController, WindowDetail parent, object context)
        {
            WindowId = windowId;
            WindowController = windowController;
            Parent = parent;
            Context = context;
            State = WindowState.Opened;
        }

        /// <summary>
        /// Opens the shop on a tab on top of this window.
        /// </summary>
        public void ShowShop(NewShopWindowController.Tab tab)
        {
            Game.WindowExt.ShowShop(this, tab);
        }

        internal void RaiseClosed(object result)
        {
            if (OnClosed != null)
            {
                OnClosed(this, result);
            }
        }
    }
}
