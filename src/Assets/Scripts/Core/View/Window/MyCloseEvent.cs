using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using UnityEngine.Events;

namespace Assets.Scripts.Core.View.Window
{
    /// <summary>
    /// An action set in the inspector that runs when a window closes, with its result.
    /// </summary>
    [Serializable]
    public class MyCloseEvent : UnityEvent<WindowDetail, object>
    {
    }
}
