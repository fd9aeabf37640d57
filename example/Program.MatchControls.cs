/*
 * Runs the match-controls scenario and returns a process exit code. It returns 0 once the
 * surrendered match reports a result, and 1 if the match never starts, the options window gives no
 * Surrender, or no result comes within 600 frames. It clears leftover windows, starts the current
 * campaign match, then checks the speed toggle, pause and speed burst through Time.timeScale and
 * the cards' health. Scenes.PlayMatches is set off once the match runs and set on again after the
 * result is read.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// --match-controls: taps the main screen's Campaign button and the current match's start
        /// button, then on the Level screen taps the speed toggle, Pause and Resume, a speed burst with
        /// Pause and Resume during it, and surrenders from the back key's options window, which ends
        /// the match as a defeat.
        /// </summary>
        private static int MatchControls()
        {
            Engine.RunFrames(60);
            // Any window still open is closed with the back key until none has focus, so the
            // Campaign button can be reached.
            while (Game.WindowMgr.FocusWindowDetail != null)
            {
                Input.ReleaseKey(KeyCode.Escape);
                Engine.RunFrames(20);
            }
            GameObject.Find(ScreenIDs.CAMPAIGN_SCREEN).GetComponent<Button>().Click();
            MatchManager match = null;
            // A single short-circuit chain. It waits for the start button, waits 60 more frames,
            // taps it, then waits until a MatchManager exists and reports a running game. The
            // second RunUntil's condition never holds, so it runs out its 60 frames, and its
            // negated result lets the chain continue. The match variable is assigned inside the
            // last lambda.
            bool started = Engine.RunUntil(() => GameObject.Find("ButtonStartMatch") != null, 400)
                && !Engine.RunUntil(() => false, 60)
                && GameObject.Find("ButtonStartMatch").GetComponent<Button>().Click()
                && Engine.RunUntil(() => (match = UnityEngine.Object.FindObjectOfType<MatchManager>()) != null && match.RunningGame, 300);
            if (!started)
            {
                Console.Error.WriteLine("The campaign match did not start.");
                return 1;
            }
            Scenes.PlayMatches = false;
            // Each toggle tap is followed by five frames so the logged time scale reflects it; the
            // second tap returns the toggle to where it started.
            match.SpeedToggleButton.Button.Click();
            Engine.RunFrames(5);
            Debug.Log("Speed toggled on: time scale " + Time.timeScale);
            match.SpeedToggleButton.Button.Click();
            Engine.RunFrames(5);
            Debug.Log("Speed toggled off: time scale " + Time.timeScale);

            match.PauseButton.Click();
            match.NextTurn.Click();
            // The sum of both teams' first active cards' health is the marker: if it is unchanged
            // after 300 paused frames, the turn requested while paused did not play.
            int hits = match.player1.GetActiveCardController(0).MatchCard.Health + match.player2.GetActiveCardController(0).MatchCard.Health;
            Engine.RunFrames(300);
            Debug.Log("Paused: time scale " + Time.timeScale + ", after 300 frames the cards' health is " + (hits == match.player1.GetActiveCardController(0).MatchCard.Health + match.player2.GetActiveCardController(0).MatchCard.Health ? "unchanged" : "changed"));
            GameObject.Find("Resume").GetComponent<Button>().Click();
            Engine.RunFrames(300);
            Debug.Log("Resumed: time scale " + Time.timeScale + ", running " + match.RunningGame);

            // After the next turn, the burst button is tapped only once its image accepts raycasts
            // within 300 frames, which is read as the burst being available.
            var burst = UnityEngine.Object.FindObjectOfType<Assets.Scripts.Screens.LevelScreen.SpeedBurstController>();
            match.NextTurn.Click();
            if (Engine.RunUntil(() => burst.ActivateSpeedBurstButton.image.raycastTarget, 300) && burst.ActivateSpeedBurstButton.Click())
            {
                Engine.RunFrames(3);
                Debug.Log("Speed burst: time scale " + Time.timeScale);
                match.PauseButton.Click();
                Engine.RunFrames(5);
                GameObject.Find("Resume").GetComponent<Button>().Click();
                Engine.RunFrames(300);
                Debug.Log("Paused and resumed during the burst: time scale " + Time.timeScale + " after it");
            }

            // On the Level screen the back key opens the options window, whose controller is cast
            // to LevelSettingsWindowController for its Surrender button.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.RunFrames(5);
            var window = Game.WindowMgr.FocusWindowDetail;
            Debug.Log("Back key: " + (window != null ? window.WindowId + " open" : "no window"));
            if (window == null || !((LevelSettingsWindowController)window.WindowController).SurrenderButton.Click())
                return 1;
            Debug.Log("Surrender tapped: match running " + match.RunningGame);
            // Draw stands for no result yet here, so the wait ends as soon as BattleResult leaves
            // it, within 600 frames.
            bool ended = Engine.RunUntil(() => match.BattleResult != MatchManager.Result.Draw, 600);
            Debug.Log("Match result: " + match.BattleResult);
            Scenes.PlayMatches = true;
            return ended ? 0 : 1;
        }
    }
}
