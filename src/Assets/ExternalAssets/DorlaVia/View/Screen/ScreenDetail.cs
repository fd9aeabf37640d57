/*
 * Tracks one Unity scene that is loaded additively as a screen: its name, its preload policy, its
 * load and unload state, and the BaseScreenController found or created in it. LoadScreen and
 * PreloadScene both run the DoLoadScreen coroutine. That coroutine hands off to SetupScreen, which
 * finds the controller and calls InitializeScreen, and each attempt is then reported through
 * OnScreenLoadResultSignal. DisposeScreen deactivates the controller and, for UnloadOnExit
 * screens, frees the scene through DoUnloadScene, while ReloadScene swaps the scene for a fresh
 * copy of the same name. Every coroutine here shares _isLoading and _isUnloading: a load or unload
 * started while another runs logs an error and stops. The coroutines run on the ScreenManager that
 * is passed in.
 */
using System.Collections;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition;
using DorlaVia.EditorUtils.EditorAtributes;
using strange.extensions.signal.impl;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Screen
{
    /// <summary>
    /// Serializable so that the fields marked SerializeField are stored along with ScreenManager's
    /// list of details.
    /// </summary>
    [Serializable]
    public class ScreenDetail
    {
        /// <summary>
        /// Null until SetupScreen runs after a successful load; DoUnloadScene and an immediate
        /// ReloadScene set it back to null.
        /// </summary>
        public BaseScreenController ScreenController
        {
            get { return _screenController; }
        }

        /// <summary>
        /// The preload setting decides whether ScreenManager preloads this scene and whether
        /// DisposeScreen unloads it.
        /// </summary>
        public ScreenDetail(string screenName, ScreenPreloadType preloadSetting)
        {
            ScreenName = screenName;
            PreloadSetting = preloadSetting;
        }

        /// <summary>
        /// True from the moment a load starts until SetupScreen finishes, or until the scene turns
        /// out to be missing.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
        }

        public bool IsUnloading
        {
            get { return _isUnloading; }
        }

        /// <summary>
        /// Set when the scene cannot be found after a load; cleared at the start of the next
        /// DoLoadScreen or ReloadScene.
        /// </summary>
        public bool LoadError
        {
            get { return _loadError; }
        }

        /// <summary>
        /// Set by the callers of DoLoadScreen and by ReloadScene, not by DoLoadScreen itself.
        /// </summary>
        public bool IsLoaded
        {
            get { return _isLoaded; }
        }


        /// <summary>
        /// Reports the async operation's progress while a load is running; otherwise reports 1 if
        /// loaded and 0 if not. For example, a finished preload has a null operation and IsLoaded
        /// true, so it reports 1.
        /// </summary>
        public float LoadProgress
        {
            get { return _loadOperation != null ? _loadOperation.progress : IsLoaded ? 1f : 0f; }
        }

        /// <summary>
        /// The reverse of LoadProgress: with no unload running, a loaded scene reports 0 and an
        /// unloaded one reports 1.
        /// </summary>
        public float UnloadProgress
        {
            get { return _unloadOperation != null ? _unloadOperation.progress : IsLoaded ? 0f : 1f; }
        }

        /// <summary>
        /// Used both as the scene name given to SceneManager and as the key
        /// ScreenManager.GetScreenDetail matches on.
        /// </summary>
        public string ScreenName;
        public ScreenPreloadType PreloadSetting;

        /// <summary>
        /// Runtime handle of the loaded scene, null while nothing is loaded; kept out of
        /// serialization, unlike the flags below.
        /// </summary>
        [NonSerialized]
        public Scene? LoadedScene;

       [SerializeField, DisableInInspector]
        private bool _isLoaded;

        [SerializeField, DisableInInspector]
        private bool _isLoading;

        [SerializeField, DisableInInspector]
        private bool _isUnloading;
        [SerializeField, DisableInInspector]
        private bool _loadError;

        /// <summary>
        /// Non-null only while a LoadSceneAsync call is in flight; LoadProgress reads it.
        /// </summary>
        private AsyncOperation _loadOperation;
        private AsyncOperation _unloadOperation;
        /// <summary>
        /// Root objects cached by SetupScreen while it searches for the controller.
        /// </summary>
        private GameObject[] _rootGameObjects;
        private BaseScreenController _screenController;

        /// <summary>
        /// Dispatched after every load attempt, successful or not, and after a successful
        /// ReloadScene; listeners check IsLoaded or LoadError.
        /// </summary>
        private Signal<ScreenDetail> _onScreenLoadResultSignal = new Signal<ScreenDetail>();
        public Signal<ScreenDetail> OnScreenLoadResultSignal
        {
            get { return _onScreenLoadResultSignal; }
        }

        /// <summary>
        /// Name of the GameObject created when none of the scene's root objects has a
        /// BaseScreenController.
        /// </summary>
        private const string ScreenControllerGameObjName = "ScreenController";

        /// <summary>
        /// Loads active screen
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadScreen()
        {
            // Retries until a scene is found. If the scene name is missing from the build,
            // DoLoadScreen sets the load error and the loop ends after that pass.
            while (!IsLoaded)
            {
                yield return DoLoadScreen(ScreenName);

                // DoLoadScreen sets LoadedScene only when the scene exists, so that is the sign of
                // success.
                if (LoadedScene != null)
                {
                    _isLoaded = true;
                }

                OnScreenLoadResultSignal.Dispatch(this);
                if (LoadError)
                    yield break;
            }
        }

        /// <summary>
        /// Loads active screen
        /// </summary>
        /// <returns></returns>
        public bool LoadScreen(ScreenManager screenManager)
        {
            // Returns true only when the scene is already loaded. Otherwise it starts the
            // coroutine, unless a load is already running, and returns false, so callers poll
            // IsLoaded as DoChangeScreen does.
            if (IsLoaded)
                return true;

            // Skipping while loading avoids a second DoLoadScreen, which would log "already being
            // loaded" and end.
            if (!IsLoading)
                screenManager.StartCoroutine(LoadScreen());

            return false;
        }

        /// <summary>
        /// Preloads screen but not activates it.
        /// </summary>
        /// <returns></returns>
        public void PreloadScene(ScreenManager screenManager)
        {
            // No loading check here; if a load is already running, DoLoadScreen logs and ends, and
            // the signal is still dispatched with the current state.
            screenManager.StartCoroutine(PreloadScene());
        }

        /// <summary>
        /// Preloads screen but not activates it.
        /// </summary>
        /// <returns></returns>
        public IEnumerator PreloadScene()
        {
            yield return DoLoadScreen(ScreenName);

            if (LoadedScene != null)
            {
                // Preloaded screens stay deactivated until ScreenManager switches to them and
                // calls SetActivated(true).
                _screenController.SetActivated(false);
                _isLoaded = true;
            }

            // Dispatched on failure as well, so PreloadScreens' wait can see LoadError.
            OnScreenLoadResultSignal.Dispatch(this);
        }

        /// <summary>
        /// Sets scene as active
        /// </summary>
        /// <returns></returns>
        public bool SetAsActiveScreen()
        {
            // Returns false when no scene is loaded.
            if (LoadedScene == null) 
                return false;

            // The active scene is the one Unity places newly created objects in and takes lighting
            // settings from.
            SceneManager.SetActiveScene(LoadedScene.Value);
            return true;
        }

        private IEnumerator DoLoadScreen(string sceneName)
        {
            // Overlapping loads and unloads are refused with a log rather than queued, because all
            // of them share these flags.
            if (_isLoading)
            {
                Debug.LogErrorFormat("ScreenDetail: Couldn't load scene [{0}] because scene is already currently being loaded.", sceneName);
                yield break;
            }

            if (_isUnloading)
            {
                Debug.LogErrorFormat("ScreenDetail: Couldn't load scene [{0}] because scene is currently being unloaded.", sceneName);
                yield break;
            }

            // Clears any error left from an earlier attempt before starting again.
            _loadError = false;
            ScreenName = sceneName;
            _isLoading = true;
            // Additive mode keeps the scenes that are already loaded, including other screens,
            // open.
            _loadOperation = SceneManager.LoadSceneAsync(ScreenName, LoadSceneMode.Additive);

            // LoadSceneAsync returns null for a scene missing from the build, which is why the
            // loop checks for null and then falls through to the name lookup.
            while (_loadOperation != null && !_loadOperation.isDone)
            {
                yield return null;
            }

            _loadOperation = null;
            // GetSceneByName returns an invalid Scene when no loaded scene has this name.
            var loadedScene = SceneManager.GetSceneByName(ScreenName);
            if (loadedScene.IsValid())
            {
                LoadedScene = loadedScene;
            }
            else
            {
                // Resets every flag so that a later call can retry; LoadError tells callers
                // waiting on IsLoaded to stop.
                Debug.LogErrorFormat("ScreenDetail: Couldn't load scene [{0}] because scene doesn't exist in build settings.", ScreenName);
                _loadError = true;
                _isLoading = false;
                LoadedScene = null;
                _isLoaded = false;
                yield break;
            }

            // SetupScreen clears _isLoading, so the loading flag also covers controller setup.
            SetupScreen(LoadedScene.Value);
        }

        /// <summary>
        /// Dispose this screen
        /// </summary>
        public void DisposeScreen(ScreenManager screenManager)
        {
            // Both branches deactivate the controller, but only UnloadOnExit screens also unload
            // the scene; any other preload type keeps the scene in memory for reuse.
            if (PreloadSetting == ScreenPreloadType.UnloadOnExit)
            {
                _screenController.SetActivated(false);                
                screenManager.StartCoroutine(DoUnloadScene());
            }
            else
            {
                _screenController.SetActivated(false);                
            }
        }

        private void DoLoadScene(string sceneName)
        {
            _loadOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        private IEnumerator DoUnloadScene()
        {
            if (_isLoading)
            {
                Debug.LogErrorFormat("ScreenDetail: Couldn't unload scene [{0}] because scene is already currently being unloaded.", ScreenName);
                yield break;
            }

            if (_isUnloading)
            {
                Debug.LogErrorFormat("ScreenDetail: Couldn't unload scene [{0}] because scene is currently being unloaded.", ScreenName);
                yield break;
            }

            // Nothing to unload when the scene was never loaded or has already been unloaded.
            if (LoadedScene == null)
            {
                Debug.LogErrorFormat("ScreenDetail: DoUnloadScene() called when no scene was loaded. Scene [{0}]", ScreenName);
                yield break;
            }

            // State is cleared before the unload finishes, so IsLoaded is false and
            // ScreenController is null at once, while IsUnloading stays true until the operation
            // completes.
            _isUnloading = true;
            _unloadOperation = SceneManager.UnloadSceneAsync(LoadedScene.Value);
            LoadedScene = null;
            _isLoaded = false;
            _rootGameObjects = null;
            _screenController = null;
            
            while (!_unloadOperation.isDone)
            {
                yield return null;
            }

            _unloadOperation = null;
            _isUnloading = false;
        }

        private void SetupScreen(Scene loadedScene)
        {

            // Only root objects are searched, so a controller placed on a child object is not
            // found.
            _rootGameObjects = loadedScene.GetRootGameObjects();

            //Loop through the root objects to find the screen controller
            for (int i = 0; i < _rootGameObjects.Length; i++)
            {
                // The first root object carrying a BaseScreenController wins.
                _screenController =  _rootGameObjects[i].GetComponent<BaseScreenController>();
                if (_screenController != null)
                    break;
            }


            if (_screenController == null)
            {
                // A new GameObject is created in the active scene, so it is moved into the loaded
                // scene and will unload together with it.
                var goScreenController = new GameObject {name = ScreenControllerGameObjName};
                SceneManager.MoveGameObjectToScene(goScreenController, loadedScene);
                _screenController = goScreenController.AddComponent<BaseScreenController>();
                

                Debug.LogWarningFormat("ScreenDetail: ScreenController not found in scene [{0}]! DefaultScreenController was added.", ScreenName);

            }

            // Loading is marked finished just before InitializeScreen runs.
            _isLoading = false;
            _screenController.InitializeScreen();
        }

        /// <summary>
        /// Coroutine to reload scene with an additional flag that tells do destroy scene instantly or wait until new screen is finished loading...
        /// It may looke like a working solution for when we need to repeat a screen but without the unity actions like OnLoad/OnEnable/OnDestroy etc..
        /// </summary>
        /// <param name="screenManager"></param>
        /// <param name="unloadOldImmediately"></param>
        /// <returns></returns>
        public IEnumerator ReloadScene(ScreenManager screenManager, bool unloadOldImmediately)
        {
            
            // Uses the same guards as DoUnloadScene, because a reload both unloads and loads.
            if (_isLoading)
            {
                Debug.LogErrorFormat("ScreenDetail: Couldn't unload scene [{0}] because scene is already currently being unloaded.", ScreenName);
                yield break;
            }

            if (_isUnloading)
            {
                Debug.LogErrorFormat("ScreenDetail: Couldn't unload scene [{0}] because scene is currently being unloaded.", ScreenName);
                yield break;
            }

            if (LoadedScene == null)
            {
                Debug.LogErrorFormat("ScreenDetail: DoUnloadScene() called when no scene was loaded. Scene [{0}]", ScreenName);
                yield break;
            }

            // The old and new copies share the same name while both are loaded, so the old copy's
            // hash is kept to tell them apart later.
            var oldScreenHash = LoadedScene != null ? LoadedScene.Value.GetHashCode() : 0;
            var oldScene = LoadedScene.Value;

            // When unloadOldImmediately is true, the old copy starts unloading now and state is
            // cleared as in DoUnloadScene; otherwise the old copy stays loaded until the new one
            // has been found.
            if (unloadOldImmediately)
            {
                _unloadOperation = SceneManager.UnloadSceneAsync(LoadedScene.Value);
                _isUnloading = true;
                LoadedScene = null;
                _isLoaded = false;
                _rootGameObjects = null;
                _screenController = null;
            }

            _isLoading = true;
            _loadError = false;
            // Loads a second copy of the same scene additively, next to the old one when that one
            // has not been unloaded yet.
            _loadOperation = SceneManager.LoadSceneAsync(ScreenName, LoadSceneMode.Additive);

            // Waits for both operations when unloading immediately, otherwise only for the load.
            while ((unloadOldImmediately && !_unloadOperation.isDone) || !_loadOperation.isDone)
            {//Wait till complete...
                yield return null;
            }

            _unloadOperation = null;
            _loadOperation = null;
            _isUnloading = false;


            //Cannot use the last loaded scene because it might not be been the correct one...
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                // Scans every loaded scene for the right name and skips the old copy's hash; for
                // example, with the old copy at hash H1 and the new one at H2, H1 is skipped and
                // H2 becomes LoadedScene.
                var scene = SceneManager.GetSceneAt(i);
                if (scene.name == ScreenName)
                {
                    if (scene.GetHashCode() == oldScreenHash)
                        continue;

                    if (scene.IsValid())
                    {
                        LoadedScene = scene;
                    }
                    else
                    {
                        Debug.LogErrorFormat("ScreenDetail: Couldn't load scene [{0}] because scene doesn't exist in build settings.", ScreenName);
                        _isLoading = false;
                        LoadedScene = null;
                        _isLoaded = false;
                        yield break;
                    }

                    break;
                }
            }


            // In the deferred case the old copy is unloaded only now, after the new copy has been
            // located.
            if (!unloadOldImmediately)
            {
                _unloadOperation = SceneManager.UnloadSceneAsync(oldScene);
                _isUnloading = true;
                while (!_unloadOperation.isDone)
                {//Wait till complete...
                    yield return null;
                }
                _unloadOperation = null;
                _isUnloading = false;
            }

            // Setup, IsLoaded and the signal happen only when a new copy was found; SetupScreen
            // clears _isLoading.
            if (LoadedScene != null)
            {
                SetupScreen(LoadedScene.Value);
                _isLoaded = true;
                OnScreenLoadResultSignal.Dispatch(this);
            }

        }
        
    }
}
