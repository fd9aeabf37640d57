using System;
using System.Collections;
using System.Collections.Generic;
using DorlaVia.Utils;
using DorlaVia.View.Event;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Window
{
    /// <summary>
    /// Opens windows by WindowID from their prefabs, one on top of the other; the top one has
    /// focus. A window's object is created once (at preload or first opening) and hidden when it
    /// closes.
    /// </summary>
    public class WindowManager : Singleton<WindowManager>
    {
        [Serializable]
        public class WindowPrefab
        {
            public WindowID WindowID;
            public BaseWindowController Prefab;
            public bool Preload;
        }

        public List<WindowPrefab> Windows = new List<WindowPrefab>();
        public ViewEventBehaviour RootViewEventBehaviour;

        private readonly Dictionary<WindowID, BaseWindowController> _instances = new Dictionary<WindowID, BaseWindowController>();
        private readonly Dictionary<WindowDetail, Action<WindowDetail, object>> _closeCallbacks = new Dictionary<WindowDetail, Action<WindowDetail, object>>();

        private readonly List<WindowDetail> _openedWindows = new List<WindowDetail>();

        /// <summary>
        /// The open windows, oldest first: a copy, so a window can be closed while the list is read.
        /// </summary>
        public List<WindowDetail> OpenedWindows
        {
            get { return new List<WindowDetail>(_openedWindows); }
        }

        public Signal<WindowEventType, WindowDetail> OnWindowEventSignal = new Signal<WindowEventType, WindowDetail>();
        public Signal<bool> OnViewOcclusionChangeSignal = new Signal<bool>();

        /// <summary>
        /// The window on top, or null when none is open.
        /// </summary>
        public WindowDetail FocusWindowDetail
        {
            get { return _openedWindows.Count > 0 ? _openedWindows[_openedWindows.Count - 1] : null; }
        }

        /// <summary>
        /// The newest opened window whose ID is not in ignore, or null when there is none.
        /// </summary>
        public WindowDetail GetTopWindow(WindowID[] ignore)
        {
            return _openedWindows.FindLast(w => ignore == null || Array.IndexOf(ignore, w.WindowId) < 0);
        }

        /// <summary>
        /// The opening of the window that holds the object, or null when it is in no open window.
        /// </summary>
        public static WindowDetail GetParentWindowDetail(GameObject go)
        {
            var controller = go.GetComponentInParent<BaseWindowController>();
            return controller != null ? controller.GetOpenedWindowDetail() : null;
        }

        /// <summary>
        /// Creates the windows marked for preloading, one a frame.
        /// </summary>
        public IEnumerator PreloadWindows()
        {
            foreach (var window in Windows)
            {
                if (window.Preload && !_instances.ContainsKey(window.WindowID))
                {
                    GetInstance(window.WindowID);
                    yield return null;
                }
            }
        }

        public WindowDetail OpenWindow(WindowID id, WindowDetail parent = null, object context = null,
            Action<WindowDetail, object> onClosed = null, Action<WindowDetail> onOpened = null)
        {
            var controller = GetInstance(id);
            if (controller == null)
            {
                Debug.LogErrorFormat("WindowManager: no window [{0}]", id);
                return null;
            }

            var detail = new WindowDetail(id, controller, parent, context);
            controller.Detail = detail;
            if (onClosed != null)
            {
                _closeCallbacks[detail] = onClosed;
            }

            _openedWindows.Add(detail);
            controller.transform.SetAsLastSibling();
            controller.PrepareToOpenWindow(context);
            controller.gameObject.SetActive(true);
            controller.OnWindowOpened();

            if (_openedWindows.Count == 1)
            {
                OnWindowEventSignal.Dispatch(WindowEventType.FirstOpen, detail);
                OnViewOcclusionChangeSignal.Dispatch(true);
            }
            if (onOpened != null)
            {
                onOpened(detail);
            }
            return detail;
        }

        /// <summary>
        /// Closes the newest opening of the window.
        /// </summary>
        public void CloseWindow(WindowID id)
        {
            var detail = _openedWindows.FindLast(w => w.WindowId == id);
            if (detail != null)
            {
                CloseWindow(detail, null);
            }
        }

        /// <summary>
        /// Closes every open window, the newest first.
        /// </summary>
        public void CloseAllWindows()
        {
            var opened = _openedWindows.ToArray();
            for (int i = opened.Length - 1; i >= 0; i--)
            {
                CloseWindow(opened[i], null);
            }
        }

        /// <summary>
        /// Windows close at once here (they play no closing animation), so this is CloseAllWindows.
        /// </summary>
        public void CloseAllWindowsImmediately()
        {
            CloseAllWindows();
        }

        public void CloseWindow(WindowDetail detail, object result)
        {
            if (!_openedWindows.Remove(detail))
                return;

            detail.State = WindowDetail.WindowState.Closed;
            var controller = detail.WindowController;
            controller.OnWindowClosed();
            if (controller.Detail == detail)
            {
                controller.Detail = null;
                controller.gameObject.SetActive(false);
            }

            Action<WindowDetail, object> onClosed;
            if (_closeCallbacks.TryGetValue(detail, out onClosed))
            {
                _closeCallbacks.Remove(detail);
                onClosed(detail, result);
            }
            detail.RaiseClosed(result);

            if (_openedWindows.Count == 0)
            {
                OnWindowEventSignal.Dispatch(WindowEventType.AllClosed, detail);
                OnViewOcclusionChangeSignal.Dispatch(false);
            }
        }

        private BaseWindowController GetInstance(WindowID id)
        {
            BaseWindowController controller;
            if (_instances.TryGetValue(id, out controller) && controller != null)
                return controller;

            var window = Windows.Find(w => w.WindowID == id);
            if (window == null || window.Prefab == null)
                return null;

            controller = Instantiate(window.Prefab, transform);
            controller.InitializeWindow();
            _instances[id] = controller;
            return controller;
        }
    }
}
