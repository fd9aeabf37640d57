using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Loader
{
    /// <summary>
    /// Loads a list of scenes additively behind a loader scene, then preloads the last scene and
    /// holds it until the player presses continue.
    /// </summary>
    public class DelayedGameLoader : MonoBehaviour
    {
        [Header("Loading Settings")]
        public string FirstScreen;
        public bool ApplicationRunInBackground;
        public ThreadPriority LoadThreadPriority;
        public ThreadPriority UnloadThreadPriority;

        [Header("Scenes")]
        public string LoaderScreenName;
        /// <summary>
        /// When true, the scene holding this loader is unloaded once loading finishes.
        /// </summary>
        public bool UnloadSelf = true;
        public List<SceneSetup> SceneLoadList;
        public SceneSetup LastSceneSetup;

        /// <summary>
        /// Set in Start, so this stays null until this object has started.
        /// </summary>
        public static DelayedGameLoader Instance { get { return _instance; } }
        private static DelayedGameLoader _instance;

        // Runtime Variables
        private AsyncOperation _operation;
        private DelayedLoaderDisplay _loaderDisplay;

        /// <summary>
        /// Set by OnClick, or at once when there is no display. Load waits on it before the last
        /// scene is allowed to finish.
        /// </summary>
        private bool _continueLoading;

        private float _totalWeight;
        private float _currentWeight;
        private float _currentPercentage;

        private void Start()
        {
            _instance = this;
            // Keeps loading while the app is in the background. The configured value is applied
            // only after loading has finished.
            Application.runInBackground = true;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            StartCoroutine(Load());
        }

        /// <summary>
        /// Order matters: the listed scenes load first, then the last scene loads up to the point
        /// where it waits for activation, and it finishes only after continue is pressed.
        /// </summary>
        private IEnumerator Load()
        {
            yield return StartCoroutine(LoadScenes());
            yield return StartCoroutine(LoadLastScene());

            while (!_continueLoading)
                yield return null;

            yield return StartCoroutine(FinishLoading());
        }

        private IEnumerator LoadScenes()
        {
            // Load the loader screen if one is set
            if (!string.IsNullOrEmpty(LoaderScreenName))
            {
                yield return StartCoroutine(LoadAsync(LoaderScreenName));

                Scene loaderScene = SceneManager.GetSceneByName(LoaderScreenName);
                // The loader scene is made active so its content shows while the other scenes
                // load.
                SceneManager.SetActiveScene(loaderScene);

                GameObject[] rootObjects = loaderScene.GetRootGameObjects();
                for (int i = 0; i < rootObjects.Length; i++)
                {
                    // Only root objects are searched. If no root holds a DelayedLoaderDisplay,
                    // progress and the continue button are simply not shown.
                    _loaderDisplay = rootObjects[i].GetComponent<DelayedLoaderDisplay>();

                    if (_loaderDisplay != null)
                        break;
                }

                if (_loaderDisplay != null)
                    _loaderDisplay.ContinueButtonGO.SetActive(false);
            }

            // Cache all weight values and calculate total weight
            _totalWeight = 0f;
            _currentPercentage = 0f;

            for (int i = 0; i < SceneLoadList.Count; i++)
            {
                var sceneSetup = SceneLoadList[i];
                if (string.IsNullOrEmpty(sceneSetup.SceneName) || sceneSetup.Disabled)
                    continue;
                _totalWeight += sceneSetup.LoadPercentageWeight;
            }

            _totalWeight += LastSceneSetup.LoadPercentageWeight;

            // Start the actual scene loading
            if (SceneLoadList != null)
            {
                for (int i = 0; i < SceneLoadList.Count; i++)
                {
                    var sceneSetup = SceneLoadList[i];
                    if (string.IsNullOrEmpty(sceneSetup.SceneName) || sceneSetup.Disabled)
                        continue;

                    _currentWeight = sceneSetup.LoadPercentageWeight;

                    // Start loading the scene
                    yield return StartCoroutine(LoadAsync(sceneSetup.SceneName));

                    // The completed share is added once the scene is done, so the next scene's
                    // progress starts from here.
                    _currentPercentage += SceneLoadList[i].LoadPercentageWeight / _totalWeight;

                    // Set as active scene if wanted
                    if (sceneSetup.SetActiveOnLoad)
                        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneSetup.SceneName));

                    // Remove scene if wanted
                    if (sceneSetup.UnloadAfterActivation)
                    {
                        // Without waiting, the next load starts while the unload is still running.
                        if (sceneSetup.WaitForUnloadToComplete)
                        {
                            yield return StartCoroutine(UnloadAsync(sceneSetup.SceneName));
                        }
                        else
                        {
                            StartCoroutine(UnloadAsync(sceneSetup.SceneName));
                        }
                    }
                }
            }
        }

        private IEnumerator LoadLastScene()
        {
            // The last scene's weight drives the weighted progress while it loads.
            _currentWeight = LastSceneSetup.LoadPercentageWeight;

            // Wait a frame for _operation to be set to null if it has been set before
            yield return null;

            // Start Loading the scene but don't activate it
            StartLoadOperationAdditive(LastSceneSetup.SceneName, false);
            float lastProgress = 0f;

            // The _operation is not done if the progress is under 0.9f
            while (_operation.progress < 0.89f)
            {
                // Report to listeners
                yield return null;
                float weightedProgress = _currentPercentage + _operation.progress * (_currentWeight / _totalWeight);

                if (!Mathf.Approximately(weightedProgress, lastProgress))
                {
                    OnProgressChange(weightedProgress, _operation.isDone);
                    lastProgress = weightedProgress;
                }
            }

            // Shows a full bar once the scene is ready to activate, even though it has not been
            // activated yet.
            OnProgressChange(1f, _operation.isDone);

            if (_loaderDisplay != null)
            {
                _loaderDisplay.ContinueButtonGO.SetActive(true);
                // The listener is added here and removed in OnClick, so only one press has any
                // effect.
                _loaderDisplay.ContinueButton.onClick.AddListener(OnClick);
                _loaderDisplay.LoadPercentageGO.SetActive(false);
            }
            else
            {
                // With no display there is no button to press, so loading goes on at once.
                _operation.allowSceneActivation = true;
                _continueLoading = true;
            }
            // This runs after the bar has already been set to 1, so it only updates the internal
            // total.
            _currentPercentage += LastSceneSetup.LoadPercentageWeight / _totalWeight;
        }

        private void OnClick()
        {
            _loaderDisplay.ContinueButton.onClick.RemoveListener(OnClick);
            // Releasing activation lets the pending last-scene operation complete, which
            // FinishLoading then waits for.
            _operation.allowSceneActivation = true;
            _continueLoading = true;
        }

        private IEnumerator FinishLoading()
        {
            // Activate the Maingame scene
            while (!_operation.isDone)
                yield return null;

            // Set as active scene if wanted
            if (LastSceneSetup.SetActiveOnLoad)
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(LastSceneSetup.SceneName));

            // Remove scene if wanted
            if (LastSceneSetup.UnloadAfterActivation)
            {
                if (LastSceneSetup.WaitForUnloadToComplete)
                {
                    yield return StartCoroutine(UnloadAsync(LastSceneSetup.SceneName));
                }
                else
                {
                    StartCoroutine(UnloadAsync(LastSceneSetup.SceneName));
                }
            }

            // Force open the first screen if one is set
            if (!string.IsNullOrEmpty(FirstScreen))
                Game.ScreenMgr.ChangeScreen(FirstScreen);

            // Restores the configured background setting now that loading no longer needs it.
            Application.runInBackground = ApplicationRunInBackground;

            // Remove the loader screen if one is assigned
            if (!string.IsNullOrEmpty(LoaderScreenName))
                SceneManager.UnloadSceneAsync(LoaderScreenName);

            // Remove this scene
            if (UnloadSelf)
                SceneManager.UnloadSceneAsync(gameObject.scene);
        }

        /// <summary>
        /// Loads a scene additively and reports progress scaled to its share of the total weight.
        /// For example, with 0.25 already done, a weight of 1 of 4 and a progress of 0.5, the bar
        /// shows 0.25 + 0.5 * 0.25 = 0.375.
        /// </summary>
        private IEnumerator LoadAsync(string sceneName, System.Action callback = null, bool allowSceneActivation = true)
        {
            // Wait a frame for _operation to be set to null if it has been set before
            yield return null;

            // Start the async operation - we don't have to wait for this to finish to start another one
            StartLoadOperationAdditive(sceneName, allowSceneActivation);

            // Wait for the operation to finish
            float lastProgress = 0f;

            while (!_operation.isDone)
            {
                // Report to listeners
                yield return null;
                float weightedProgress = _currentPercentage + _operation.progress * (_currentWeight / _totalWeight);

                // Updates are sent only when the value changes, so the display is not rewritten
                // every frame.
                if (!Mathf.Approximately(weightedProgress, lastProgress))
                {
                    OnProgressChange(weightedProgress, _operation.isDone);
                    lastProgress = weightedProgress;
                }
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Unloads a scene and waits for it to finish. The progress it tracks is never reported to
        /// the display.
        /// </summary>
        private IEnumerator UnloadAsync(string sceneName, System.Action callback = null)
        {
            // Wait a frame for _operation to be set to null if it has been set before
            yield return null;

            // Start the async operation - we don't have to wait for this to finish to start another one
            var operation = StartUnloadOperation(sceneName);

            // Wait for the operation to finish
            float lastProgress = 0f;

            while (!operation.isDone)
            {
                // Report to listeners
                yield return null;

                if (!Mathf.Approximately(operation.progress, lastProgress))
                {
                    lastProgress = operation.progress;
                }
            }

            if (callback != null)
                callback();
        }

        private void StartLoadOperationAdditive(string sceneName, bool allowSceneActivation = true)
        {
            StartLoadOperation(sceneName, LoadSceneMode.Additive, allowSceneActivation);
        }

        private void StartLoadOperationSingle(string sceneName, bool allowSceneActivation = true)
        {
            StartLoadOperation(sceneName, LoadSceneMode.Single, allowSceneActivation);
        }

        private void StartLoadOperation(string sceneName, LoadSceneMode loadSceneMode, bool allowSceneActivation = true)
        {
            // Set the priority
            Application.backgroundLoadingPriority = LoadThreadPriority;

            // _operation is shared by the loads. An unload keeps its own operation, so it never
            // replaces the one a load polls.
            _operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            _operation.allowSceneActivation = allowSceneActivation;
        }

        private AsyncOperation StartUnloadOperation(string sceneName)
        {
            // Set the priority
            Application.backgroundLoadingPriority = UnloadThreadPriority;

            return SceneManager.UnloadSceneAsync(sceneName);
        }

        private void OnProgressChange(float progress, bool isDone)
        {
            if (_loaderDisplay != null)
                _loaderDisplay.SetPercentage(progress);
        }
    }
}
