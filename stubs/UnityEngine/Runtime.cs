// Stand-in for the Unity engine's runtime services (Time, Debug, Application, Screen, SystemInfo, Input,
// Resources) and its inspector attributes. Time is advanced by Engine.Step; Debug writes to the console;
// Application.persistentDataPath is a folder on this machine; Resources.Load answers blank art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This moves only when Engine.Step advances time, so it stays fixed within a frame, unlike
        /// Unity, where it follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; timeScale = 1f; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        /// <summary>Every line written, for the host to read back.</summary>
        public static readonly List<string> Lines = new List<string>();

        private static void Write(string level, object message)
        {
            var line = level + message;
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, tvOS = 31 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SoccerCards");
        /// <summary>
        /// This is a fixed value whatever machine runs the code, unlike Unity, which reports the
        /// real platform, and isPlaying is always true.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get; set; } = "com.soccer.cards";
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>Nothing is opened here: the address is written to the log.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    /// <summary>A small phone screen: nothing is drawn, so screenshots only need its proportions.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 108;
        public static int height { get; set; } = 192;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This gives the machine's name, unlike Unity, which gives a device id of its own.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        /// <summary>The host's call: the key is released in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { keysUp.Add(key); }

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>();

        /// <summary>The host's calls: an axis of the Input Manager held at a value; a button pressed
        /// (down in the next frame, held until released).</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void PressButton(string buttonName) { buttonsHeld.Add(buttonName); buttonsDown.Add(buttonName); }

        /// <summary>
        /// An axis that was never set reads 0 and an unknown button reads false, where Unity throws
        /// for an axis or button not set up in the Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return buttonsHeld.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

        internal static void EndFrame() { keysUp.Clear(); buttonsDown.Clear(); }
        internal static void Reset() { keysUp.Clear(); axes.Clear(); buttonsHeld.Clear(); buttonsDown.Clear(); }
    }

    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
