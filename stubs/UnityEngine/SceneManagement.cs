// Stand-in for the Unity engine's scenes (UnityEngine.SceneManagement, AsyncOperation): engine scenes are
// not written; a scene is built by the code that the host registers under its name (Engine.RegisterScene).
// LoadSceneAsync builds it over a few frames with progress; UnloadSceneAsync destroys its root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly Action finish;
        private int frames;
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation(Action finish) { this.finish = finish; }

        internal void Tick()
        {
            if (isDone) return;
            frames++;
            // Progress climbs 0.3 per tick up to 0.9, so a load finishes on the third tick when
            // activation is allowed and otherwise waits at 0.9. In Unity the pace follows the real
            // loading work.
            progress = Mathf.Min(0.9f, frames * 0.3f);
            if (progress < 0.9f || !allowSceneActivation) return;
            Engine.operations.Remove(this);
            finish();
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string name { get { string n; return Engine.sceneNames.TryGetValue(handle, out n) ? n : null; } }
        public bool isLoaded { get { return Engine.scenes.Contains(this); } }
        public bool IsValid() { return handle != 0; }

        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return Engine.AllObjects().Where(g => g.scene.handle == h && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.scenes.Count; } }
        public static Scene GetSceneAt(int index) { return Engine.scenes[index]; }
        public static Scene GetSceneByName(string name) { return Engine.scenes.FirstOrDefault(s => s.name == name); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.activeScene = scene;
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { Engine.MoveToScene(go, scene); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.HasBuilder(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation(() => Engine.BuildScene(sceneName, mode == LoadSceneMode.Single));
            Engine.operations.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation(() => Engine.UnloadScene(scene));
            Engine.operations.Add(op);
            return op;
        }
    }
}
