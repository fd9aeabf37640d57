/*
 * Loads the game's scenes additively, one after another, while driving a LoaderDisplay found in an
 * optional loader screen scene. Start launches LoadScenes. LoadScenes loads the loader screen,
 * sums the weights of the enabled SceneSetup entries plus MultiplayerLoadPercentageWeight, and
 * then loads each entry through LoadAsync, waiting on Playfab first where a setup asks for it.
 * Progress is a weighted fraction: _currentPercentage holds the share already finished, and each
 * step adds its own progress times its weight over _totalWeight. Loads share the _operation field,
 * so they run one at a time, while unloads keep their own operation.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Loader
{
    public class GameLoader : MonoBehaviour
    {
        [Header("Loading Settings")]
        public string FirstScreen;
        public bool UnloadSelf = true;
        public bool ApplicationRunInBackground;
        public ThreadPriority LoadThreadPriority;
        public ThreadPriority UnloadThreadPriority;
        /// <summary>
        /// Weight of the Playfab wait step in the progress total. It is added to _totalWeight
        /// whether or not the wait happens.
        /// </summary>
        public float MultiplayerLoadPercentageWeight = .5f;

        [Header("Scenes")]
        public string LoaderScreenName;
        public I2TermSelector ConnectingTerm;
        public List<SceneSetup> SceneLoadList;

        /// <summary>
        /// Destroyed once the loader screen scene has loaded, and left alone when LoaderScreenName
        /// is empty.
        /// </summary>
        public Camera BlackScreenCam;

        // Runtime Variables
        private AsyncOperation _operation;
        /// <summary>
        /// Stays null when there is no loader screen or when none of its root objects has a
        /// LoaderDisplay, and every display call checks for that.
        /// </summary>
        private LoaderDisplay _loaderDisplay;
        
        /// <summary>
        /// Sum of the weights of the enabled scenes plus the multiplayer weight. For example,
        /// weights 1, 1 and 2 with multiplayer 0.5 give 4.5.
        /// </summary>
        private float _totalWeight;
        private float _currentWeight;
        /// <summary>
        /// Fraction of the whole already finished. After the first scene of the example above it is
        /// 1 / 4.5, about 0.222.
        /// </summary>
        private float _currentPercentage;

        private Coroutine _loadScenesCoroutine;

        private void Start()
        {
            // Forced on while loading. LoadScenes sets the configured ApplicationRunInBackground
            // value at the end.
            Application.runInBackground = true;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            _loadScenesCoroutine = StartCoroutine(LoadScenes());
        }

        private IEnumerator LoadScenes()
        {
            // Load the loader screen if one is set
            if (!string.IsNullOrEmpty(LoaderScreenName))
            {
                // _loaderDisplay is still null during this load, so the progress that LoadAsync
                // reports here is shown nowhere.
                yield return StartCoroutine(LoadAsync(LoaderScreenName));

                if (BlackScreenCam != null)
                    Destroy(BlackScreenCam.gameObject);

                Scene loaderScene = SceneManager.GetSceneByName(LoaderScreenName);
                SceneManager.SetActiveScene(loaderScene);

                // Only root objects are searched, and the first LoaderDisplay found wins.
                GameObject[] rootObjects = loaderScene.GetRootGameObjects();
                for (int i = 0; i < rootObjects.Length; i++)
                {
                    _loaderDisplay = rootObjects[i].GetComponent<LoaderDisplay>();

                    if (_loaderDisplay != null)
                        break;
                }
            }

            // Cache all weight values and calculate total weight
            _totalWeight = 0f;
            _currentPercentage = 0f;

            // Uses the same filter as the load loop below, so skipped entries add no weight. The
            // loaded scenes' shares add up to 1 together with the multiplayer share when the
            // Playfab wait also runs.
            for (int i = 0; i < SceneLoadList.Count; i++)
            {
                var sceneSetup = SceneLoadList[i];
                if (string.IsNullOrEmpty(sceneSetup.SceneName) || sceneSetup.Disabled)
                    continue;
                _totalWeight += sceneSetup.LoadPercentageWeight;
            }

            _totalWeight += MultiplayerLoadPercentageWeight;

            // Start the actual scene loading
            if (SceneLoadList != null)
            {
                for (int i = 0; i < SceneLoadList.Count; i++)
                {
                    var sceneSetup = SceneLoadList[i];
                    if (string.IsNullOrEmpty(sceneSetup.SceneName) || sceneSetup.Disabled)
                        continue;

                    // If this scene needs playfab data and it is still loading, wait for it first
                    if (sceneSetup.WaitForPlayfabInitialization && PlayfabManager.Instance.IsLoading)
                    {
                        // The wait happens only if Playfab is still loading when a flagged scene's
                        // turn comes. Its share is added once it ends.
                        _currentWeight = MultiplayerLoadPercentageWeight;
                        // Window preloading is awaited before the Playfab wait, and this class
                        // reports no progress while it runs.
                        yield return Game.WindowMgr.PreloadWindows();
                        yield return StartCoroutine(WaitForPlayfabInitialization());
                        _currentPercentage += MultiplayerLoadPercentageWeight / _totalWeight;
                    }

                    _currentWeight = sceneSetup.LoadPercentageWeight;
                    SetPhaseDisplay(sceneSetup.LoadingPhaseTerm.GetTranslation());

                    // Start loading the scene
                    yield return StartCoroutine(LoadAsync(sceneSetup.SceneName));

                    // Added after the load finishes, so the next step's progress starts from the
                    // end of this one's share.
                    _currentPercentage += SceneLoadList[i].LoadPercentageWeight / _totalWeight;

                    // Set as active scene if wanted
                    if (sceneSetup.SetActiveOnLoad)
                        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneSetup.SceneName));

                    // Remove scene if wanted
                    if (sceneSetup.UnloadAfterActivation)
                    {
                        // With waiting, the next scene starts only after the unload ends. Without
                        // it, the unload runs alongside the following loads.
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

            // Force open the first screen if one is set
            if (!string.IsNullOrEmpty(FirstScreen))
                Game.ScreenMgr.ChangeScreen(FirstScreen);

            Application.runInBackground = ApplicationRunInBackground;
            
            // Remove the loader screen if one is set
            if (!string.IsNullOrEmpty(LoaderScreenName))
                SceneManager.UnloadSceneAsync(LoaderScreenName);

            // Remove this scene
            if (UnloadSelf)
                SceneManager.UnloadSceneAsync(gameObject.scene);
        }

        /// <summary>
        /// Starts an additive load one frame later and reports weighted progress each frame until
        /// it is done. For example, with _currentPercentage 0.222, weight 1 and total 4.5, progress
        /// 0.5 reports 0.222 + 0.5 × 1 / 4.5, about 0.333.
        /// </summary>
        private IEnumerator LoadAsync(string sceneName, System.Action callback = null)
        {
            // Wait a frame for _operation to be set to null if it has been set before
            yield return null;

            // Start the async operation - we don't have to wait for this to finish to start another one
            StartLoadOperationAdditive(sceneName);
            
            // Wait for the operation to finish
            float lastProgress = 0f;

            // Reads the shared _operation. Another load started meanwhile would replace it, which
            // is why loads are chained with yield return.
            while (!_operation.isDone)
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

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Unloads on its own local operation, so a fire-and-forget unload never replaces the
        /// _operation that LoadAsync polls.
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

        /// <summary>
        /// Shows ConnectingTerm and reports weighted Playfab progress each frame. The loop ends
        /// only when IsLoading turns false, and the timeout below logs but does not stop it.
        /// </summary>
        private IEnumerator WaitForPlayfabInitialization()
        {
            float lastProgress = 0f;
            float startTime = Time.unscaledTime;
            bool loggedError = false;

            SetPhaseDisplay(ConnectingTerm.GetTranslation());

            while (PlayfabManager.Instance.IsLoading)
            {
                yield return null;

                // loggedError makes the error fire once, on the first frame more than 30 unscaled
                // seconds after the wait began.
                if (Time.unscaledTime > startTime + 30f && !loggedError)
                {
                    PlayfabManager.Instance.LogLoadingTimeoutError();
                    loggedError = true;
                }

                // For example, a total of 4.5, nothing finished, multiplayer weight 0.5 and
                // LoadingProgress 0.4 give 0.4 × 0.5 / 4.5, about 0.044.
                float weightedProgress = _currentPercentage + PlayfabManager.Instance.LoadingProgress * (_currentWeight / _totalWeight);

                if(!Mathf.Approximately(weightedProgress, lastProgress))
                {
                    OnProgressChange(weightedProgress, false);
                    lastProgress = weightedProgress;
                }
            }
        }

        private void StartLoadOperationAdditive(string sceneName)
        {
            StartLoadOperation(sceneName, LoadSceneMode.Additive);
        }

        private void StartLoadOperationSingle(string sceneName)
        {
            StartLoadOperation(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// backgroundLoadingPriority is application-wide, so it is set again on each load because
        /// an unload in between may have changed it.
        /// </summary>
        private void StartLoadOperation(string sceneName, LoadSceneMode loadSceneMode)
        {
            // Set the priority
            Application.backgroundLoadingPriority = LoadThreadPriority;

            _operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
        }

        private AsyncOperation StartUnloadOperation(string sceneName)
        {
            // Set the priority
            Application.backgroundLoadingPriority = UnloadThreadPriority;

            return SceneManager.UnloadSceneAsync(sceneName);
        }

        private void SetPhaseDisplay(string phase)
        {
            if(_loaderDisplay != null)
                _loaderDisplay.SetPhase(phase);
        }

        private void OnProgressChange(float progress, bool isDone)
        {
            if (_loaderDisplay != null)
                _loaderDisplay.SetPercentage(progress);
        }
    }
}
