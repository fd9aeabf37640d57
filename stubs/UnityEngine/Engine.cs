// Stand-in for the Unity engine's player loop: not part of Unity's API. The host (the start, or a test)
// registers the code that builds each scene and calls Step once a frame; Step runs Start, Update,
// coroutines and LateUpdate of the active behaviours, advances Time and finishes scene loads and
// destroys. All of it is static, as Unity's state is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private static readonly Dictionary<int, List<Transform>> roots = new Dictionary<int, List<Transform>>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly List<Scene> scenes = new List<Scene>();
        internal static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
        internal static Scene activeScene, buildingScene, dontDestroyScene;
        private static int nextScene = 1;

        /// <summary>Clears every object, scene and timer, and opens one empty scene, as a new run of the game.</summary>
        public static void Reset(string dataPath = null)
        {
            foreach (var go in all)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            all.Clear(); roots.Clear(); sceneBuilders.Clear(); pendingDestroy.Clear();
            coroutines.Clear(); operations.Clear(); scenes.Clear(); sceneNames.Clear();
            Time.Reset();
            Screen.width = 108;
            Screen.height = 192;
            Input.Reset();
            Resources.Reset();
            Debug.Lines.Clear();
            if (dataPath != null) Application.persistentDataPath = dataPath;
            buildingScene = default(Scene);
            dontDestroyScene = default(Scene);
            activeScene = NewScene("Untitled");
        }

        /// <summary>Registers the code that builds a scene's objects under the scene's name.</summary>
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale for the game's time).</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            foreach (var b in LiveBehaviours().Where(b => !b.started).ToList())
                if (b.isActiveAndEnabledInternal && !b.destroyed) { b.started = true; CallMessage(b, "Start"); }
            foreach (var b in LiveBehaviours().Where(b => b.started).ToList())
                if (b.isActiveAndEnabledInternal && !b.destroyed) CallMessage(b, "Update");
            foreach (var c in coroutines.ToList()) c.Resume();
            foreach (var b in LiveBehaviours().Where(b => b.started).ToList())
                if (b.isActiveAndEnabledInternal && !b.destroyed) CallMessage(b, "LateUpdate");
            foreach (var op in operations.ToList()) op.Tick();
            FlushDestroyed();
            Input.EndFrame();
        }

        /// <summary>
        /// Loads an asset (a ScriptableObject) as Unity loads one: its fields are set (configure), then
        /// it wakes up (Awake, OnEnable).
        /// </summary>
        public static T LoadAsset<T>(Action<T> configure) where T : ScriptableObject
        {
            return (T)LoadAsset(typeof(T), o => configure?.Invoke((T)o));
        }

        internal static ScriptableObject LoadAsset(Type type, Action<ScriptableObject> configure)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            configure?.Invoke(asset);
            CallMessage(asset, "Awake");
            CallMessage(asset, "OnEnable");
            return asset;
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; answers whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step(deltaTime);
            }
            return condition();
        }

        public static void RunFrames(int frames, float deltaTime = 1f / 30f) { for (int i = 0; i < frames; i++) Step(deltaTime); }

        private static IEnumerable<Behaviour> LiveBehaviours()
        {
            return all.ToList().SelectMany(g => g.components.ToList()).OfType<Behaviour>();
        }

        internal static IEnumerable<GameObject> AllObjects() { return all.Where(g => !g.destroyed).ToList(); }

        // ---- objects and the hierarchy ----

        internal static Scene SceneForNewObjects() { return buildingScene.IsValid() ? buildingScene : activeScene; }

        internal static void Register(GameObject go) { all.Add(go); Root(go); }

        internal static List<Transform> RootList(GameObject go)
        {
            List<Transform> list;
            if (!roots.TryGetValue(go.scene.handle, out list)) roots[go.scene.handle] = list = new List<Transform>();
            return list;
        }

        internal static void Root(GameObject go) { RootList(go).Add(go.transform); }
        internal static void Unroot(GameObject go) { RootList(go).Remove(go.transform); }

        internal static void ComponentAdded(Component c)
        {
            var b = c as Behaviour;
            if (b == null || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            CallMessage(b, "Awake");
            if (b.enabled && !b.destroyed) { b.enabledCalled = true; CallMessage(b, "OnEnable"); }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            var list = go.transform.SelfAndDescendants(true).Where(t => t.gameObject.activeSelf || t == go.transform).ToList();
            foreach (var t in list)
            {
                if (t != go.transform && t.gameObject.activeInHierarchy != now) continue;
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    if (now)
                    {
                        if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake"); }
                        if (b.enabled && !b.enabledCalled && t.gameObject.activeInHierarchy) { b.enabledCalled = true; CallMessage(b, "OnEnable"); }
                    }
                    else
                    {
                        if (b.enabledCalled) { b.enabledCalled = false; CallMessage(b, "OnDisable"); }
                        StopCoroutines(b);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enabledCalled)
            {
                if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake"); }
                b.enabledCalled = true;
                CallMessage(b, "OnEnable");
            }
            else if (!b.enabled && b.enabledCalled)
            {
                b.enabledCalled = false;
                CallMessage(b, "OnDisable");
            }
        }

        internal static void StopCoroutines(Behaviour b) { foreach (var c in coroutines.Where(c => c.owner == b).ToList()) c.Stop(); }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (immediate) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        private static void FlushDestroyed()
        {
            var list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (var o in list) DestroyNow(o);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else Unroot(go);
                all.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
            obj.destroyed = true;
            CallMessage(obj, "OnDestroy");
        }

        private static void DestroyComponent(Component c)
        {
            var b = c as Behaviour;
            if (b != null)
            {
                if (b.enabledCalled) { b.enabledCalled = false; CallMessage(b, "OnDisable"); }
                StopCoroutines(b);
                if (b.awoken) CallMessage(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = (target as GameObject) ?? (target as Component)?.gameObject;
            if (go == null || go.transform.parent != null) return;
            if (!dontDestroyScene.IsValid()) dontDestroyScene = NewScene("DontDestroyOnLoad");
            MoveToScene(go, dontDestroyScene);
        }

        internal static void MoveToScene(GameObject go, Scene scene)
        {
            Unroot(go);
            foreach (var t in go.transform.SelfAndDescendants(true)) t.gameObject.scene = scene;
            Root(go);
        }

        // ---- cloning ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            var go = (original as GameObject) ?? (original as Component)?.gameObject;
            if (go == null) return original.CloneShallow();
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(go, parent, map);
            foreach (var pair in map.ToList()) if (pair.Value is Component) RemapFields(pair.Value, map);
            if (clone.activeInHierarchy) ActiveChangedNew(clone);
            return original is GameObject ? (Object)clone : map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var saved = buildingScene;
            if (parent != null) buildingScene = parent.gameObject.scene;
            var copy = new GameObject(src.name);
            buildingScene = saved;
            copy.tag = src.tag;
            copy.SetActiveSilently(src.activeSelf);
            if (parent != null) copy.transform.SetParentSilently(parent);
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localScale = src.transform.localScale;
            copy.transform.rotation = src.transform.rotation;
            var srcRect = (RectTransform)src.transform;
            var dstRect = (RectTransform)copy.transform;
            dstRect.sizeDelta = srcRect.sizeDelta; dstRect.anchorMin = srcRect.anchorMin; dstRect.anchorMax = srcRect.anchorMax; dstRect.pivot = srcRect.pivot;
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var cc = CloneComponent(c);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in src.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>
        /// A new instance (its field initializers run) with the serialized fields copied, as Unity's
        /// Instantiate does: public and [SerializeField] fields of the game's classes, all the state of
        /// the engine's own components; of an event's listeners, only the inspector's (persistent) ones.
        /// </summary>
        private static Component CloneComponent(Component c)
        {
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            CopySerialized(c, copy, 0);
            var b = copy as Behaviour;
            if (b != null) { b.awoken = b.started = b.enabledCalled = false; }
            copy.destroyed = false;
            return copy;
        }

        private static void CopySerialized(object from, object to, int depth)
        {
            bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = engine || t.Assembly == typeof(Engine).Assembly
                        || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly);
                    if (!serialized) continue;
                    var value = CopyValue(f.GetValue(from), depth);
                    if (value != NotSerialized) f.SetValue(to, value);
                }
        }

        private static readonly object NotSerialized = new object();

        /// <summary>The copy of a serialized value, or NotSerialized for a value Unity does not serialize (the new instance keeps its own).</summary>
        private static object CopyValue(object v, int depth)
        {
            if (v == null || v is Object || v is string || v.GetType().IsValueType) return v;
            if (v is Delegate) return NotSerialized;
            if (v is Events.UnityEventBase)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(v.GetType(), true);
                copy.persistent.AddRange(((Events.UnityEventBase)v).persistent);
                return copy;
            }
            if (depth > 8) return v;
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) { var e = CopyValue(copy.GetValue(i), depth + 1); copy.SetValue(e == NotSerialized ? null : e, i); }
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) { var c = CopyValue(e, depth + 1); copy.Add(c == NotSerialized ? null : c); }
                return copy;
            }
            if (!v.GetType().IsSerializable) return NotSerialized;
            var clone = Activator.CreateInstance(v.GetType(), true);
            CopySerialized(v, clone, depth + 1);
            return clone;
        }

        private static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(target);
                    Object o = v as Object, mapped;
                    if (o != null && map.TryGetValue(o, out mapped)) f.SetValue(target, mapped);
                    else if (v is Events.UnityEventBase ev)
                    {
                        for (int k = 0; k < ev.persistent.Count; k++)
                            if (ev.persistent[k].Target is Object to && map.TryGetValue(to, out mapped))
                                ev.persistent[k] = Delegate.CreateDelegate(ev.persistent[k].GetType(), mapped, ev.persistent[k].Method);
                    }
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out mapped)) copy.SetValue(mapped, i);
                        f.SetValue(target, copy);
                    }
                    else if (v is IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out mapped) ? mapped : e);
                        f.SetValue(target, copy);
                    }
                }
        }

        private static void ActiveChangedNew(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants(false).ToList())
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake"); }
                    if (b.enabled && !b.enabledCalled && !b.destroyed) { b.enabledCalled = true; CallMessage(b, "OnEnable"); }
                }
        }

        // ---- messages ----

        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void CallMessage(object target, string message)
        {
            var type = target.GetType();
            MethodInfo m;
            if (!messageCache.TryGetValue((type, message), out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messageCache[(type, message)] = m;
            }
            if (m == null) return;
            object result;
            try { result = m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            var routine = result as IEnumerator;
            if (routine != null && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        // ---- scenes ----

        internal static Scene NewScene(string name)
        {
            var s = new Scene(nextScene++);
            sceneNames[s.handle] = name;
            if (name != "DontDestroyOnLoad") scenes.Add(s);
            return s;
        }

        internal static bool HasBuilder(string name) { return sceneBuilders.ContainsKey(name); }

        internal static Scene BuildScene(string name, bool single)
        {
            if (single) foreach (var s in scenes.ToList()) UnloadScene(s);
            var scene = NewScene(name);
            var saved = buildingScene;
            buildingScene = scene;
            try { sceneBuilders[name](); }
            finally { buildingScene = saved; }
            if (single || !activeScene.IsValid()) activeScene = scene;
            return scene;
        }

        internal static void UnloadScene(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects()) DestroyNow(root);
            scenes.Remove(scene);
            roots.Remove(scene.handle);
            if (activeScene == scene) activeScene = scenes.FirstOrDefault();
        }
    }
}
