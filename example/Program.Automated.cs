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
        /// --automated N: the game's automated player (AIUIPlayer, its inspector flag on) plays by
        /// itself: the start only taps the main screen's Campaign button, where Continue after each
        /// match leads; on the campaign screen the automated player presses the match's start, on the
        /// Level screen Autoplay and, after the result, Continue, match after match (until autoplay
        /// shows, after five league matches, the start's player taps Next turn). After N matches it is
        /// told to stop, and does so when the campaign screen is reached again.
        /// </summary>
        private static bool Automated(int matches)
        {
            var player = Object.FindObjectOfType<AIUIPlayer>();
            for (int played = 1; played <= matches; played++)
            {
                Engine.RunFrames(60);
                GameObject.Find(ScreenIDs.CAMPAIGN_SCREEN).GetComponent<Button>().Click();
                MatchManager match = null;
                bool ended = Engine.RunUntil(() => (match = Object.FindObjectOfType<MatchManager>()) != null && match.RunningGame, 3000)
                    && Engine.RunUntil(() => !match.RunningGame, 20000);
                if (!ended)
                    return false;
                Debug.Log("Automated player: match " + played + " started and played" + (match.AIToggleButton.gameObject.activeInHierarchy ? " on autoplay" : " (autoplay shows after five league matches: the start's player taps Next turn)"));
                player.stopAfterMatch = played == matches;
                // The revive offer after a lost match waits for the player, who declines it.
                if (!Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID != ScreenIDs.LEVEL_SCREEN || DeclineRevive(), 3000))
                {
                    var top = Game.WindowMgr.FocusWindowDetail;
                    Debug.Log("Automated player: still on the Level screen, " + (top != null ? top.WindowId + " open" : "no window open"));
                    return false;
                }
                Debug.Log("Automated player: Continue, on " + Game.ScreenMgr.CurrentScreenID);
            }
            Engine.RunFrames(60);
            GameObject.Find(ScreenIDs.CAMPAIGN_SCREEN).GetComponent<Button>().Click();
            Engine.RunFrames(120);
            Debug.Log("Automated player: " + (player.AI ? "still on" : "stopped") + " on " + Game.ScreenMgr.CurrentScreenID);
            return true;
        }

        private static bool DeclineRevive()
        {
            var top = Game.WindowMgr.FocusWindowDetail;
            if (top != null && top.WindowController is ReviveOfferWindowController revive && revive.CloseButton.Click())
                Debug.Log("Revive offer: declined");
            return false;
        }
    }
}
