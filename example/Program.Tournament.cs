using System;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// --tournament: taps the main screen's Tournament button (a finished tournament's result
        /// window, if the server holds one, is continued), then Play on the tournament screen, and
        /// plays the tournament match to its result and back to the tournament screen.
        /// </summary>
        private static bool Tournament()
        {
            Engine.RunFrames(60);
            if (!GameObject.Find(ScreenIDs.CHAMPIONSHIP_SCREEN).GetComponent<Button>().Click()
                || !Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.CHAMPIONSHIP_SCREEN, 300))
            {
                Console.Error.WriteLine("Tournament did not open the tournament screen.");
                return false;
            }
            Engine.RunFrames(30);
            var result = Game.WindowMgr.FocusWindowDetail?.WindowController as TournamentResultWindow;
            if (result != null && result.ContinueButton.Click())
                Debug.Log("Tournament result: " + result.PositionText.text + ", continued");
            Engine.RunFrames(30);
            Debug.Log("Tournament: tapping Play");
            if (!GameObject.Find("ButtonPlayTournament").GetComponent<Button>().Click()
                || !Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 300))
            {
                Console.Error.WriteLine("Play did not open the Level screen.");
                return false;
            }
            Debug.Log("Level screen: tournament match " + UnityEngine.Object.FindObjectOfType<MatchManager>().IsTournament);
            return ToNextScreen(ScreenIDs.CHAMPIONSHIP_SCREEN);
        }
    }
}
