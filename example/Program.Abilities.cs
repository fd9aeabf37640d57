using System;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Timers;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// --abilities: starts each campaign match of the seasons in turn, as the campaign's match
        /// buttons start them (SoccerCampaignsManager.StartMatch), and plays it to its end on
        /// autoplay, declining the revive offer; the opponents of Campaign.json hold the abilities,
        /// and the log shows each cast and its effect. Ends with the list of abilities cast. First the
        /// free chest is claimed and the card it gives is put into the team from the album, by taps.
        /// </summary>
        private static int Abilities()
        {
            int first = Debug.Lines.Count;
            Engine.RunFrames(60);
            OpenFreeChest(UnityEngine.Object.FindObjectOfType<FreeChestTimer>());
            GameObject.Find(ScreenIDs.ALBUM_SCREEN).GetComponent<Button>().Click();
            Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 300);
            var album = (AlbumScreenController)Game.ScreenMgr.ActiveSceneController;
            var team = album.TeamController;
            var card = album.CardStacks.SelectMany(s => s.AttachedCards).FirstOrDefault(c => c.State == CardState.Active && !c.InTeam && c.gameObject.activeInHierarchy);
            if (card != null && card.View.Button.Click())
                new[] { team.AttackerSlot, team.DefenderSlot, team.MidfielderSlot, team.GoalkeeperSlot }.First(s => s.ChangeButton.gameObject.activeSelf).ChangeButton.Click();
            var campaign = GlobalData.CampaignGlobalData;
            Debug.Log("Album: team " + string.Join(", ", new[] { campaign.AttackerEnumID, campaign.DefenderEnumID, campaign.MidfielderEnumID, campaign.GoalKeeperEnumID }));
            foreach (var season in SoccerCampaignsManager.Instance.Seasons)
            {
                for (int i = 0; i < season.GetNumOfMatches(); i++)
                {
                    Engine.RunFrames(60);
                    while (Game.WindowMgr.FocusWindowDetail != null)
                    {
                        Input.ReleaseKey(KeyCode.Escape);
                        Engine.RunFrames(20);
                    }
                    string matchID = season.GetSeasonMatch(i).UniqueID.Value;
                    Debug.Log("Campaign match " + season.UniqueID.Value + " " + matchID);
                    MatchManager match = null;
                    bool played = SoccerCampaignsManager.Instance.StartMatch(season.UniqueID.Value, matchID)
                        && Engine.RunUntil(() => (match = UnityEngine.Object.FindObjectOfType<MatchManager>()) != null && match.RunningGame, 300)
                        && Engine.RunUntil(() =>
                        {
                            var top = Game.WindowMgr.FocusWindowDetail;
                            if (top != null && top.WindowController is ReviveOfferWindowController revive)
                                revive.CloseButton.Click();
                            return match.BattleResult != MatchManager.Result.Draw;
                        }, 20000);
                    if (!played)
                    {
                        Console.Error.WriteLine("The campaign match " + matchID + " did not play to its end.");
                        return 1;
                    }
                    Engine.RunFrames(150);
                    Game.ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
                    Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 300);
                }
            }
            var used = Debug.Lines.Skip(first).Where(l => l.Contains(" uses ")).Select(l => l.Substring(l.IndexOf(" uses ") + 6)).Distinct().OrderBy(a => a);
            Debug.Log("Active abilities cast: " + string.Join(", ", used));
            return 0;
        }
    }
}
