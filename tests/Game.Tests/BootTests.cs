/*
 * Checks the boot path and the screen and window managers, using scene loads run by the simulated
 * engine. One group loads the boot scenes with the delayed and plain game loaders and reads their
 * progress displays, including with a scene marked Disabled in the load list. Another group loads
 * the managers scene and switches to the main screen through a shared helper. Those tests then
 * cover screen changes and their transition, screen preloading, the back key, and the context and
 * close callback of windows. The constructor registers every scene first, so each test can load
 * scenes by name.
 */
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Loader;
using Assets.Scripts.Core.View.Screen;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        public BootTests()
        {
            Scenes.RegisterAll();
        }

        private static void LoadManagersWithMainScreen()
        {
            Assets.Scripts.Data.GlobalData.DailyRewardsAutoOpened = true; // the daily rewards window has had its showing of this run
            SceneManager.LoadSceneAsync(Scenes.Managers);
            // ChangeScreen returns true when it accepts the change; the change itself completes
            // over later frames, so the helper waits for CurrentScreenID to match.
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.Instance != null, 20));
            Assert.True(Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 100));
        }

        [Fact]
        public void DelayedGameLoaderHoldsUntilContinueIsPressed()
        {
            SceneManager.LoadSceneAsync(Scenes.DelayedBoot);
            DelayedLoaderDisplay display = null;
            // The loader is done when its percentage object hides; the display is captured inside
            // the condition so it can be read afterwards.
            Assert.True(Engine.RunUntil(() => (display = Object.FindObjectOfType<DelayedLoaderDisplay>()) != null && !display.LoadPercentageGO.activeSelf, 200));
            Assert.Equal("100%", display.LoadPercentageText.text);
            Assert.False(display.LoadPercentageGO.activeSelf);
            // A hundred frames pass with no continue click, and the session scene stays unloaded
            // with no screen set, which shows that the loader holds.
            Engine.RunFrames(100);
            Assert.False(SceneManager.GetSceneByName(Scenes.Session).isLoaded);
            Assert.Null(Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID);

            Assert.True(display.ContinueButton.Click());
            // After continue, the session scene loads while the delayed boot and loader scenes
            // unload.
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName(Scenes.Session).isLoaded && !SceneManager.GetSceneByName(Scenes.DelayedBoot).isLoaded, 200));
            Assert.False(SceneManager.GetSceneByName(Scenes.DelayedLoader).isLoaded);
            Assert.False(SceneManager.GetSceneByName(Scenes.DelayedBoot).isLoaded);
        }

        /// <summary>
        /// Loads a boot scene and returns its loader component as soon as it can be found, so a
        /// test can change the loader's settings while the boot is under way.
        /// </summary>
        private static T Booting<T>(string boot) where T : Component
        {
            SceneManager.LoadSceneAsync(boot);
            T loader = null;
            Assert.True(Engine.RunUntil(() => (loader = Object.FindObjectOfType<T>()) != null, 10));
            return loader;
        }

        [Fact]
        public void DelayedGameLoaderWithoutALoaderScreenGoesOnAtOnce()
        {
            // A null loader screen name leaves nothing to wait on, so the session loads without
            // any continue click.
            Booting<DelayedGameLoader>(Scenes.DelayedBoot).LoaderScreenName = null;
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName(Scenes.Session).isLoaded && !SceneManager.GetSceneByName(Scenes.DelayedBoot).isLoaded, 200));
        }

        [Fact]
        public void DelayedGameLoaderBarLeavesOutADisabledScene()
        {
            // A Disabled scene is appended to the load list.
            Booting<DelayedGameLoader>(Scenes.DelayedBoot).SceneLoadList.Add(new SceneSetup { SceneName = "Unused", Disabled = true });
            DelayedLoaderDisplay display = null;
            var shown = new System.Collections.Generic.List<float>();
            Assert.True(Engine.RunUntil(() =>
            {
                // Frames with no display yet, or with an empty text, are skipped; each shown
                // percentage is parsed with the invariant culture so that the decimal point reads
                // the same in every locale.
                if ((display = display ?? Object.FindObjectOfType<DelayedLoaderDisplay>()) == null || display.LoadPercentageText.text == "") return false;
                shown.Add(float.Parse(display.LoadPercentageText.text.TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture));
                return !display.LoadPercentageGO.activeSelf;
            }, 200));
            // The recorded readings must include one strictly between 75% and 100% before the
            // display hides.
            Assert.Contains(shown, p => p > 75f && p < 100f);
        }

        [Fact]
        public void GameLoaderBarFillsWithADisabledScene()
        {
            // The plain game loader must still show 100% by the time the boot scene unloads, even
            // with a disabled scene in its list.
            Booting<GameLoader>(Scenes.Boot).SceneLoadList.Add(new SceneSetup { SceneName = "Unused", Disabled = true });
            LoaderDisplay display = null;
            Assert.True(Engine.RunUntil(() => (display = Object.FindObjectOfType<LoaderDisplay>()) != null, 20));
            Assert.True(Engine.RunUntil(() => !SceneManager.GetSceneByName(Scenes.Boot).isLoaded, 300));
            Assert.Equal("100%", display.LoadPercentageText.text);
        }

        [Fact]
        public void ScreenChangesOneAtATimeWithItsTransition()
        {
            // The album screen is registered as a bare screen controller so that the change has a
            // scene to load.
            Engine.RegisterScene(ScreenIDs.ALBUM_SCREEN, () => new GameObject("Album").AddComponent<BaseScreenController>());
            LoadManagersWithMainScreen();
            var screens = Assets.Scripts.Core.Game.ScreenMgr;
            string changed = null;
            screens.OnScreenChangedSignal.AddListener(s => changed = s);
            var main = screens.ActiveSceneController;

            Assert.True(screens.ChangeScreen(ScreenIDs.ALBUM_SCREEN));
            // A second change asked for while the first one is running is refused.
            Assert.False(screens.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            Assert.True(Engine.RunUntil(() => changed == ScreenIDs.ALBUM_SCREEN, 100));
            // The transition's first screenshot is cleared once the change completes.
            Assert.True(Object.FindObjectOfType<Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition.TransitionManager>().Transition.ScreenShot1 == null);
            // The main screen is deactivated rather than unloaded, and switching back reuses the
            // same controller.
            Assert.False(main.gameObject.activeInHierarchy);
            Assert.True(screens.ActiveSceneController.HasFocus);

            Assert.True(screens.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            Assert.True(Engine.RunUntil(() => changed == ScreenIDs.MAIN_SCREEN, 100));
            Assert.Same(main, screens.ActiveSceneController);
            Assert.True(main.gameObject.activeInHierarchy);
            Engine.RunFrames(5);
            // After returning, the album scene is unloaded within a few frames.
            Assert.False(SceneManager.GetSceneByName(ScreenIDs.ALBUM_SCREEN).isLoaded);

            // An empty name is refused, while an unknown name is accepted and only logs an error;
            // a later valid change still succeeds, so the failed load left nothing blocked.
            Assert.False(screens.ChangeScreen(""));
            Assert.True(screens.ChangeScreen("NoSuchScreen"));
            Assert.Contains("Error: ScreenDetail: Couldn't load scene [NoSuchScreen] because scene doesn't exist in build settings.", Debug.Lines);
            Assert.True(screens.ChangeScreen(ScreenIDs.ALBUM_SCREEN));
        }

        [Fact]
        public void PreloadOnStartLoadsEachScreenOnceAndPassesOverAMissingOne()
        {
            // Scenes A and B are registered, while the third preload name has no scene at all.
            Engine.RegisterScene("A", () => new GameObject("A"));
            Engine.RegisterScene("B", () => new GameObject("B"));
            var go = new GameObject("Screens");
            // The object starts inactive so that the manager's settings can be filled before Unity
            // runs its Awake, and activating it begins the preload on start.
            go.SetActive(false);
            var screens = go.AddComponent<ScreenManager>();
            screens.UseTransitionManager = false;
            screens.PreloadTime = ScreensPreloadTime.OnStart;
            foreach (var name in new[] { "A", "B", "NoSuchScreen" })
                screens.ScreenPreloadSetting.Add(new ScreenPreloadSettings { Name = name, PreloadType = ScreenPreloadType.Preload });
            var progress = new System.Collections.Generic.List<float>();
            go.SetActive(true);

            // Progress is sampled every frame until Preloaded is set: A must be loaded exactly
            // once, and a reading strictly between 0.5 and 1 shows that progress is counted screen
            // by screen.
            Assert.True(Engine.RunUntil(() => { progress.Add(screens.PreloadProgress); return screens.Preloaded; }, 30));
            Assert.Equal(1, Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).name == "A"));
            Assert.Contains(progress, p => p > 0.5f && p < 1f);
        }

        [Fact]
        public void BackKeyOpensSettingsOnMainAndClosesTheFocusedWindow()
        {
            Engine.RegisterScene(ScreenIDs.ALBUM_SCREEN, () => new GameObject("Album").AddComponent<BaseScreenController>());
            LoadManagersWithMainScreen();
            var windows = Assets.Scripts.Core.Game.WindowMgr;
            var main = Assets.Scripts.Core.Game.ScreenMgr.ActiveSceneController;

            // Releasing Escape acts as the back key. On the main screen with no window open, it
            // opens the global settings, which take focus and occlude the main screen.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.Step();
            Assert.Equal(WindowID.GlobalSettingsWindow, windows.FocusWindowDetail.WindowId);
            Assert.False(main.HasFocus);
            Assert.True(main.IsOccluded);

            // A second press closes the focused window and gives focus back to the main screen.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.Step();
            Assert.Empty(windows.OpenedWindows);
            Assert.True(main.HasFocus);

            Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 100));
            // On another screen with no window open, the back key returns to the main screen; the
            // thirty frames let the album settle first.
            Engine.RunFrames(30);
            Input.ReleaseKey(KeyCode.Escape);
            Engine.Step();
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 100));
        }

        [Fact]
        public void WindowOpensWithItsContextAndCallsBackWhenClosed()
        {
            LoadManagersWithMainScreen();
            var windows = Assets.Scripts.Core.Game.WindowMgr;
            WindowDetail closedDetail = null;
            object result = null;

            // The context 42 and the close callback are given when the window opens, and the
            // callback later receives the detail and the result passed to CloseWindow.
            var detail = windows.OpenWindow(WindowID.LevelSettingsWindow, null, 42, (d, r) => { closedDetail = d; result = r; });
            Assert.Equal(42, detail.Context);
            Assert.True(detail.WindowController.gameObject.activeInHierarchy);
            // A window opened with the first one as its parent takes focus, and closing it hands
            // focus back to the first.
            var settings = windows.OpenWindow(WindowID.GlobalSettingsWindow, detail);
            Assert.Same(settings, windows.FocusWindowDetail);

            settings.WindowController.CloseWindow();
            Assert.Same(detail, windows.FocusWindowDetail);
            detail.WindowController.CloseWindow("done");
            Assert.Same(detail, closedDetail);
            Assert.Equal("done", result);
            Assert.Equal(WindowDetail.WindowState.Closed, detail.State);
            Assert.False(detail.WindowController.gameObject.activeInHierarchy);
            // An unknown window ID gives null.
            Assert.Null(windows.OpenWindow((WindowID) (-1)));
        }
    }
}
