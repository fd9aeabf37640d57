/*
 * Switches the active screen among additively loaded scenes and owns the ScreenDetail entries that
 * describe them. PreloadScreens builds one detail per ScreenPreloadSettings entry, preloads those
 * marked Preload and waits until each has loaded or failed; depending on PreloadTime it runs at
 * Awake and Start or inside the first screen change. ChangeScreen lets one change run at a time
 * through DoChangeScreen. That coroutine closes the current controller, prepares an optional
 * transition, and loads, reloads or reactivates the target. It then disposes the old screen, makes
 * the new scene active, plays the transition and finally gives focus. WindowManager events feed
 * focus and occlusion to the active controller, and Update maps the Escape key to window back
 * handling or navigation. The shared _changingState flag blocks a second change and holds back
 * focus and occlusion updates while a change runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.ExternalAssets.DorlaVia.View.Screen
{

    public class ScreenManager : MonoBehaviour, IInspectable
    {
        /// <summary>
        /// When true, Awake replaces any TransitionManager set in the inspector with the singleton
        /// instance.
        /// </summary>
        public bool UseTransitionManager = true;
        public bool UseWindowManager = true;
        /// <summary>
        /// Optional; when set, DoChangeScreen writes the load progress of the screen being loaded
        /// to it every frame.
        /// </summary>
        public IProgressDisplay ProgressDisplay;

        [ConditionalHide("UseTransitionManager")]
        public TransitionManager TransitionManager;

        [ConditionalHide("UseWindowManager")]
        public WindowManager WindowManager;

        /// <summary>
        /// OnStart runs PreloadScreens from Awake and Start, OnFirstScreenChange runs it inside the
        /// first DoChangeScreen; with any other value this class never starts it itself.
        /// </summary>
        public ScreensPreloadTime PreloadTime = ScreensPreloadTime.OnFirstScreenChange;

        public string InitialScreen;
        /// <summary>
        /// Each entry becomes one ScreenDetail when PreloadScreens runs.
        /// </summary>
        public List<ScreenPreloadSettings> ScreenPreloadSetting = new List<ScreenPreloadSettings>();


        /// <summary>
        /// Grows as PreloadScreens and GetScreenDetail add entries; nothing in this class removes
        /// entries.
        /// </summary>
        [SerializeField, DisableInInspector]
        private List<ScreenDetail> ScreenDetails = new List<ScreenDetail>();

        private ScreenDetail _activeScreen;
        private ScreenDetail _oldScreen;
        /// <summary>
        /// Target name while a change runs, shown in the warning when a second change is refused;
        /// reset to null when the change ends or fails.
        /// </summary>
        private string _nextScreenName;

        [SerializeField, DisableInInspector]
        private bool _preloaded;
        /// <summary>
        /// Set when preloading starts and never cleared, so PreloadScreens does its work once;
        /// later calls stop at this check or at _preloaded.
        /// </summary>
        private bool _preloading;
        private float _preloadProgress;
        /// <summary>
        /// Set by ChangeScreen and cleared when DoChangeScreen finishes or aborts.
        /// </summary>
        private bool _changingState;

        /// <summary>
        /// Last occlusion value from WindowManager; DoChangeScreen reapplies it to a new screen
        /// that opens without focus.
        /// </summary>
        private bool _occluded;

        public string CurrentScreenID
        {
            get { return _activeScreen == null ? null : _activeScreen.ScreenName; }
        }


        public BaseScreenController ActiveSceneController
        {
            get { return _activeScreen == null ? null : _activeScreen.ScreenController; }
        }

        /// <summary>
        /// Returns 0~1 value that represents load progress form 0 to 1 
        /// </summary>
        public float PreloadProgress
        {
            get { return _preloadProgress; }
        }


        public bool Preloaded
        {
            get { return _preloaded; }
            private set
            {
                _preloaded = value;
                // Dispatches completion only when the value becomes true, and only if the public
                // property has already created the signal.
                if (_preloaded && _preloadCompleteSignal != null)
                {
                    _preloadCompleteSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// Signals are created lazily by their properties; DoChangeScreen reaches this one through
        /// the property, so it is created on the first completed change.
        /// </summary>
        private Signal<string> _screenChangedSignal;
        public Signal<string> OnScreenChangedSignal
        {
            get { return _screenChangedSignal ?? (_screenChangedSignal = new Signal<string>()); }
        }

        private Signal _preloadCompleteSignal;
        public Signal OnPreloadCompleteSignal
        {
            get { return _preloadCompleteSignal ?? (_preloadCompleteSignal = new Signal()); }
        }

        /// <summary>
        /// Called before new screen is loaded, new screen is in the first newScreen param
        /// </summary>
        private Signal<BaseScreenController, BaseScreenController> _screenStartChangingSignal;
        /// <summary>
        /// Arguments are the new controller, then the old one (null on the first change).
        /// </summary>
        public Signal<BaseScreenController, BaseScreenController> OnScreenStartChangingSignal
        {
            get { return _screenStartChangingSignal ?? (_screenStartChangingSignal = new Signal<BaseScreenController, BaseScreenController>()); }
        }

        protected void Awake()
        {
            if (UseTransitionManager)
            {
                // Done first, because DoChangeScreen relies on TransitionManager being set.
                TransitionManager = Singleton<TransitionManager>.Instance;
            }

            // With OnStart, both Awake and Start launch PreloadScreens. The _preloading check
            // ends the second call, so only one preload runs.
            if (PreloadTime == ScreensPreloadTime.OnStart)
            {
                StartCoroutine(PreloadScreens());
            }


            // Listeners are hooked only if WindowManager is already assigned when Awake runs.
            if (UseWindowManager && WindowManager != null)
            {
                //WindowManager onEvent handle
                WindowManager.OnWindowEventSignal.AddListener(OnWindowEvent);
                WindowManager.OnViewOcclusionChangeSignal.AddListener(OnViewOcclusionChange);
            }
        }

        protected void Start()
        {
            if (PreloadTime == ScreensPreloadTime.OnStart)
            {
                StartCoroutine(PreloadScreens());
            }      
        }

      
        private float _nextAvailablePress;
        public void Update()
        {
            // A press that the focused window leaves unhandled blocks further presses for half a
            // second; handled presses and screen-level presses do not.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (WindowManager != null && _nextAvailablePress < Time.time)
                { 
                    bool didSomething = false;
                    if (WindowManager.FocusWindowDetail != null && WindowManager.FocusWindowDetail.WindowController != null)
                    {
                        // A focused window that is in any state other than Opened makes the press
                        // do nothing.
                        if (WindowManager.FocusWindowDetail.State == WindowDetail.WindowState.Opened)
                        {
                        bool handled;
                            WindowManager.FocusWindowDetail.WindowController.PropagateBackKeyPress(out handled);
                            if (handled)
                            {
                                didSomething = true;
                                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                            }
                        }
                    }
                    else
                    {
                        // With no focused window: any screen other than main and level goes back
                        // to the main screen, the main screen opens global settings, and the level
                        // screen opens level settings.
                        if (CurrentScreenID != ScreenIDs.MAIN_SCREEN && CurrentScreenID != ScreenIDs.LEVEL_SCREEN)
                        {
                            ChangeScreen(ScreenIDs.MAIN_SCREEN);
                        }
                        else
                        {
                            if (CurrentScreenID == ScreenIDs.MAIN_SCREEN)
                            {
                                WindowManager.OpenWindow(WindowID.GlobalSettingsWindow);
                            }
                            if (CurrentScreenID == ScreenIDs.LEVEL_SCREEN)
                            {
                                WindowManager.OpenWindow(WindowID.LevelSettingsWindow, null, false);
                            }
                        }
                        SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                        didSomething = true;
                    }
                    if (didSomething == false)
                    {
                        _nextAvailablePress = Time.time + 0.5f;
                    }
                }
            }
        }

      
        /// <summary>
        /// Coroutine to preload screens
        /// </summary>
        /// <returns></returns>
        public IEnumerator PreloadScreens()
        {
            if (_preloaded)
            {
                Debug.LogWarning("ScreenManager.PreloadScreens() called again. Preload is already completed!");
                yield break;
            }

            // Ends a second concurrent call, such as the Start call following the Awake call.
            if (_preloading)
                yield break;
            _preloading = true;

            // With no settings, preloading goes straight to Preloaded = true and progress stays 0.
            if (ScreenPreloadSetting != null && ScreenPreloadSetting.Count > 0)
            {
                for (var i = 0; i < ScreenPreloadSetting.Count; i++)
                {
                    var screenSetting = ScreenPreloadSetting[i];
                    var screenDetail = new ScreenDetail(screenSetting.Name, screenSetting.PreloadType);
                    ScreenDetails.Add(screenDetail);

                    //Preload scene in encharge
                    if (screenDetail.PreloadSetting == ScreenPreloadType.Preload)
                        screenDetail.PreloadScene(this);
                }

                bool allLoaded;
                do
                {
                    allLoaded = true;

                    float progress = 0f;
                    for (var i = 0; i < ScreenDetails.Count; i++)
                    {
                        var screenDetail = ScreenDetails[i];

                        // Entries that are not preloaded add 0, since they have no operation and
                        // are not loaded.
                        progress += screenDetail.LoadProgress;

                        // Any Preload screen that isn't ready, and hasn't failed to load, keeps
                        // the loop waiting. Every entry's progress is summed.
                        if (screenDetail.PreloadSetting == ScreenPreloadType.Preload && !screenDetail.IsLoaded && !screenDetail.LoadError)
                        {
                            allLoaded = false;
                        }
                    }

                    // The average divides by the number of settings. For example, Preload entries
                    // at 0.9 and 1 plus one UnloadOnExit entry at 0 give 1.9/3 ≈ 0.63.
                    _preloadProgress = progress/ScreenPreloadSetting.Count;
                    yield return null;

                } while (!allLoaded);


                
                
                // Forced to 1 because non-preloaded entries keep the average below 1.
                _preloadProgress = 1;
            }

            Preloaded = true;
        }

        /// <summary>
        /// Returns true when a change was started; the change itself completes over later frames.
        /// </summary>
        public bool ChangeScreen(string sceneName, params object[] list)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("ScreenManager.ChangeScreen: Screen name is null or empty!");
                return false;
            }

            if (!_changingState)
            {
                _changingState = true;
                StartCoroutine(DoChangeScreen(sceneName, list));
                return true;
            }

            Debug.LogWarningFormat("ScreenManager: Trying to change screen to [{0}] while the screen is already being changed to [{1}]", sceneName, _nextScreenName);

            return false;
        }

        /// <summary>
        /// Linear search by name, where the first match wins; an unknown name gets a new
        /// UnloadOnExit entry, so a scene can be requested without being configured.
        /// </summary>
        private ScreenDetail GetScreenDetail(string screenName)
        {
            ScreenDetail screenDetail = null;
            for (int i = 0; i < ScreenDetails.Count; i++)
            {
                screenDetail = ScreenDetails[i];
                if (screenDetail.ScreenName == screenName)
                    break;

                screenDetail = null;
            }

            //Create one if not found this screen..
            if (screenDetail == null)
            {
                screenDetail = new ScreenDetail(screenName, ScreenPreloadType.UnloadOnExit);
                ScreenDetails.Add(screenDetail);
            }

            return screenDetail;
        }

        /// <summary>
        /// Forwards every window event to controllers implementing IWindowManagerUpdateCallback.
        /// Focus changes on FirstOpen and AllClosed only outside a screen change, because
        /// DoChangeScreen sets focus itself at the end.
        /// </summary>
        private void OnWindowEvent(WindowEventType eventType, WindowDetail windowDetail)
        {
            if (_activeScreen != null)
            {
                var scene = _activeScreen.ScreenController;
                if (scene != null)
                {
                    var callbackScene = scene as IWindowManagerUpdateCallback;
                    if (callbackScene != null)
                    {
                        callbackScene.OnWindowManagerUpdate(eventType, windowDetail);
                    }

                    if (eventType == WindowEventType.FirstOpen && !_changingState)
                    {
                        scene.SetFocus(false);
                    }
                    if (eventType == WindowEventType.AllClosed && !_changingState)
                    {
                        scene.SetFocus(true);
                    }

                }
            }
        }

        /// <summary>
        /// When whatever window is blocking the view of _activeScreen 
        /// </summary>
        /// <param name="occluded"></param>
        private void OnViewOcclusionChange(bool occluded)
        {
            // Only real changes are handled.
            if (_occluded == occluded)
                return;

            _occluded = occluded;
            // During a change the value is still recorded; DoChangeScreen applies it if the new
            // screen opens without focus.
            if (_activeScreen != null && !_changingState)
            {
                _activeScreen.ScreenController.SetOccluded(occluded);
            }
        }

        /// <summary>
        /// Do the actual change screen, this is a coroutine because of the controllers animations, new scene loading (which can be a coroutine) and transitions from old screen to new one.. 
        /// </summary>
        /// <param name="sceneName"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        private IEnumerator DoChangeScreen(string sceneName, params object[] paramList)
        {
            _nextScreenName = sceneName;
            


            //Preload if is set to preload on first screen change
            if (!Preloaded && PreloadTime == ScreensPreloadTime.OnFirstScreenChange)
            {
                // The whole preload finishes before the current screen starts closing.
                yield return PreloadScreens();
            }

            if (ActiveSceneController != null)
            {
                ActiveSceneController.OnScreenClosing();
            }


            if (UseTransitionManager && TransitionManager != null)
            {
                string lastScreenName = _activeScreen == null ? null : _activeScreen.ScreenName;
                // The previous name is null on the first change.
                TransitionManager.PrepareTransition(lastScreenName, _nextScreenName);
            }

            ScreenDetail newScreen;

            // Requesting the current screen again reloads it, with the old copy unloaded
            // immediately.
            if (_activeScreen != null && _activeScreen.ScreenName == _nextScreenName )
            {
                newScreen = GetScreenDetail(_nextScreenName);

                yield return newScreen.ReloadScene(this, true);
            }
            else
            {//get detail
                newScreen = GetScreenDetail(_nextScreenName);

                // Preloaded or retained screens only need reactivating.
                if (newScreen.IsLoaded)
                {
                    newScreen.ScreenController.SetActivated(true);
                }
                else
                {
                    //load...
                    newScreen.LoadScreen(this);

                    if (ProgressDisplay != null)
                        ProgressDisplay.Progress = newScreen.LoadProgress;

                    // Ends on success or on LoadError; either way, the IsLoaded check below
                    // decides what follows.
                    while (!newScreen.IsLoaded && !newScreen.LoadError)
                    {
                        yield return null;
                        if (ProgressDisplay != null)
                            ProgressDisplay.Progress = newScreen.LoadProgress;
                    }
                }
            }

            if (!newScreen.IsLoaded)
            {
                // The previous screen stays in _activeScreen and the flags are reset so a new
                // change can start.
                Debug.LogErrorFormat("ScreenManager: Couldn't load screen [{0}] - screen changing aborted!", newScreen.ScreenName);
                _nextScreenName = null;
                _changingState = false;
                yield break;
            }


            if (_activeScreen != null)
            {
                _activeScreen.ScreenController.SetFocus(false);
            }


            _oldScreen = _activeScreen;
            _activeScreen = newScreen;


            if (_screenStartChangingSignal != null)
            {
                _screenStartChangingSignal.Dispatch(_activeScreen.ScreenController, _oldScreen == null ? null : _oldScreen.ScreenController);
            }

            //Unload old Screen
            if (_oldScreen != null && _activeScreen != _oldScreen)
            {
                // Skipped on a reload, where old and new are the same detail; the WindowManager
                // root view moves from the old controller to the new one.
                if (WindowManager != null)
                {
                    _oldScreen.ScreenController.RemoveChildView(WindowManager.RootViewEventBehaviour);
                }

                // UnloadOnExit screens unload in the background while the change continues.
                _oldScreen.DisposeScreen(this);
            }


            _activeScreen.SetAsActiveScreen();

            if (WindowManager != null)
            {
                _activeScreen.ScreenController.AddChildView(WindowManager.RootViewEventBehaviour);
            }


            // PrepareScreen receives the ChangeScreen arguments before the transition animates in.
            _activeScreen.ScreenController.PrepareScreen(paramList);

            //Start transition if there is TransitionManager or Screen transition
            if (UseTransitionManager && TransitionManager != null)
            {
                yield return TransitionManager.Animate(true);
            }
            // Flags are cleared after the transition but before OnScreenOpened, so a ChangeScreen
            // call made from OnScreenOpened is accepted.
            _nextScreenName = null;
            _changingState = false;


            _activeScreen.ScreenController.OnScreenOpened();


            //Set Focus on new screen from here ...
            bool hasFocus = false;
            if (WindowManager != null)
            {
                // Focus is given only when no windows are open; otherwise the stored occlusion is
                // applied below.
                if (WindowManager.OpenedWindows.Count == 0)
                {
                    hasFocus = true;
                    _activeScreen.ScreenController.SetFocus(true);
                }
            }
            else
            {
                hasFocus = true;
                _activeScreen.ScreenController.SetFocus(true);
            }

            OnScreenChangedSignal.Dispatch(sceneName);

            if (!hasFocus)
            {
                _activeScreen.ScreenController.SetOccluded(_occluded);
            }
        }
        

        #region Scene Camera
        /// <summary>
        /// Returns the first enabled camera, in Camera.allCameras order, that is not tagged
        /// "Transition", or null if there is none.
        /// </summary>
        private Camera GetSceneCamera()
        {
            int count = Camera.allCamerasCount;
            for (int i = 0; i < count; ++i)
            {
                Camera cam = Camera.allCameras[i];
                if (!cam.CompareTag("Transition"))
                    return cam;
            }

            return null;
        }
#endregion

    }

    /// <summary>
    /// One inspector entry, a scene name and a preload type, turned into a ScreenDetail by
    /// PreloadScreens.
    /// </summary>
    [Serializable]
    public class ScreenPreloadSettings
    {
        public string Name;
        public ScreenPreloadType PreloadType;
    }

   
}
