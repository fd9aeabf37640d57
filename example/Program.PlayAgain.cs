using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// --play-again N: taps Play on the main screen and plays league matches (on autoplay once
        /// the Level screen offers it), each to its result and on to the main screen, until N more
        /// have been won (at most ten matches a win).
        /// </summary>
        private static bool PlayAgain(int wins)
        {
            int goal = GlobalData.StatsData.MatchesWonMultiplayer + wins;
            for (int i = 0; i < 10 * wins && GlobalData.StatsData.MatchesWonMultiplayer < goal; i++)
            {
                Engine.RunFrames(60);
                LogPlayer();
                Debug.Log("Play again: tapping Play, league wins so far " + GlobalData.StatsData.MatchesWonMultiplayer);
                if (!GameObject.Find("ButtonPlay").GetComponent<Button>().Click()
                    || !Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 300))
                {
                    Console.Error.WriteLine("Play did not open the Level screen.");
                    return false;
                }
                var level = UnityEngine.Object.FindObjectOfType<LevelScreenController>();
                if (level.AutoplayButton.gameObject.activeInHierarchy)
                    Debug.Log("Level screen: the Autoplay button is offered");
                if (!ToNextScreen(ScreenIDs.MAIN_SCREEN))
                    return false;
            }
            return GlobalData.StatsData.MatchesWonMultiplayer >= goal;
        }

        /// <summary>
        /// After a match, taps what waits for the player until the given screen opens: the
        /// tutorial's target, a revive offer's video (twenty times, then its close), a special
        /// offer's close, the result window's chest and, half a second after it shows, Continue. The
        /// rate-app window, and a window that opens on the next screen (the daily rewards), are
        /// closed with the back key.
        /// </summary>
        private static bool ToNextScreen(string screen)
        {
            bool continued = false, rated = false, sawResult = false;
            WindowDetail closed = null;
            int shown = 0, revived = 0;
            bool done = Engine.RunUntil(() =>
            {
                var top = Game.WindowMgr.FocusWindowDetail;
                var controller = top != null ? top.WindowController : null;
                sawResult |= UnityEngine.Object.FindObjectOfType<AfterLevelController>() != null;
                if (top != null && top.WindowId == WindowID.RateAppWindow && !rated)
                {
                    rated = true;
                    Debug.Log("Rate-app window: open at league win " + GlobalData.StatsData.MatchesWonMultiplayer + ", closed with the back key");
                    Input.ReleaseKey(KeyCode.Escape);
                }
                else if (controller is TutorialMainWindow tutorial && tutorial.TutorialHole.Click())
                    Debug.Log("Tutorial: tapped");
                else if (controller is ReviveOfferWindowController revive && (revived < 20 ? revive.VideoButton : revive.CloseButton).Click())
                    Debug.Log(++revived > 20 ? "Revive offer: closed" : "Revive offer: video " + revived + " watched, the match goes on");
                else if (controller is SpecialOfferWindowController offer && offer.CloseButton.Click())
                    Debug.Log("Special offer: closed");
                else if (controller is AfterLevelController chestWon && TapChest(chestWon))
                    Debug.Log("After-level window: chest tapped");
                else if (!continued && controller is AfterLevelController afterLevel && afterLevel.NextButton.gameObject.activeInHierarchy
                    && ++shown > 30 && afterLevel.NextButton.Click())
                {
                    continued = true;
                    Debug.Log(top.WindowId + ": Continue");
                }
                else if (sawResult && top != null && top != closed && Game.ScreenMgr.CurrentScreenID == screen)
                {
                    closed = top;
                    Debug.Log(top.WindowId + ": closed with the back key");
                    Input.ReleaseKey(KeyCode.Escape);
                }
                return sawResult && top == null && Game.ScreenMgr.CurrentScreenID == screen;
            }, 40000);
            if (!done)
                Console.Error.WriteLine("The match did not reach its result and the " + screen + " screen (" + Game.WindowMgr.FocusWindowDetail?.WindowId + " open on " + Game.ScreenMgr.CurrentScreenID + ").");
            else
                Debug.Log("Next screen: " + screen);
            return done;
        }
    }
}
