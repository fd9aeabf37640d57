using Assets.ExternalAssets.DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Core.View.Window
{
    /// <summary>
    /// Waits one second of real time counted only while the window is on top, so the wait pauses
    /// while another window covers it.
    /// </summary>
    public class WaitForSecondsWindow : CustomYieldInstruction
    {
        private readonly BaseWindowController _window;
        private float _remaining = 1f;
        private float _lastTime;

        public WaitForSecondsWindow(BaseWindowController window)
        {
            _window = window;
            _lastTime = Time.unscaledTime;
        }

        public override bool keepWaiting
        {
            get
            {
                float now = Time.unscaledTime;
                var detail = _window.GetOpenedWindowDetail();
                if (detail != null && WindowManager.Instance.FocusWindowDetail == detail)
                {
                    _remaining -= now - _lastTime;
                }
                _lastTime = now;
                return _remaining > 0f;
            }
        }
    }
}
