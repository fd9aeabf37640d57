// Stand-in for the Unity engine's remaining types that the game's scripts call: AnimationCurve,
// Collider2D, Canvas, ScrollRect and the layout helpers (nothing is laid out or drawn), JsonUtility
// (Newtonsoft.Json does the work) and Resources (art answers a blank placeholder; other resources are
// the ones the host registers).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>A curve through its keys, eased as Unity's EaseInOut is (smoothstep between two keys).</summary>
    public class AnimationCurve
    {
        private readonly float t0, v0, t1, v1;

        private AnimationCurve(float t0, float v0, float t1, float v1) { this.t0 = t0; this.v0 = v0; this.t1 = t1; this.v1 = v1; }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        public float Evaluate(float time)
        {
            float t = Mathf.InverseLerp(t0, t1, time);
            return v0 + (v1 - v0) * t * t * (3f - 2f * t);
        }
    }

    public class Collider2D : Behaviour { }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The host's call: a resource (a prefab, say) that Resources.Load answers under its path.</summary>
        public static void Register(string path, Object resource) { registered[path] = resource; }

        internal static void Reset() { registered.Clear(); }

        public static Object Load(string path)
        {
            Object found;
            return registered.TryGetValue(path, out found) ? found : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            var found = Load(path) as T;
            if (found != null) return found;
            if (typeof(T) == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f) as T;
            if (typeof(T) == typeof(Texture2D)) return new Texture2D(1, 1) as T;
            if (typeof(T) == typeof(AudioClip)) return new AudioClip() as T;
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minHeight { get; set; } = -1f;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Assertions { internal class Marker { } }
