using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Historyboard;
using Assets.Scripts.Windows.Leaderboard;
using DorlaVia.Timer;
using DorlaVia.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The leaderboards' part of the scenes: the leaderboard, match history,
    /// bought currency and tournament result windows (and the windows their rows open), and the
    /// main screen's buttons that open the boards.
    /// </summary>
    public static partial class Scenes
    {
        static partial void AddLeaderboardWindows(List<WindowManager.WindowPrefab> windows, Transform parent)
        {
            // The board's parts are added to the inactive template, so they wake up with its copy.
            var leaderboard = Window<BaseWindowController>(WindowID.LeaderboardWindow, parent, false);
            var timer = Make<LeaderboardNextResetTimer>("NextReset", t =>
            {
                t.LeaderboardType = LeaderboardType.Global;
                t.Timer = t.gameObject.AddComponent<TimerController>();
            }, leaderboard.Prefab.transform);
            BoardList(LeaderboardType.Global, leaderboard.Prefab.transform);
            // The country board: its timer loads it, its list shows a row per country.
            Make<LeaderboardNextResetTimer>("CountryNextReset", t =>
            {
                t.LeaderboardType = LeaderboardType.Country;
                t.Timer = t.gameObject.AddComponent<TimerController>();
            }, leaderboard.Prefab.transform);
            BoardList(LeaderboardType.Country, leaderboard.Prefab.transform);
            windows.Add(leaderboard);

            var history = Window<HistoryboardWindowController>(WindowID.MatchHistoryWindow, parent, false);
            Make<HistoryboardList>("Matches", l =>
            {
                l.RowPrefab = Make<HistoryboardEntryDisplay>("Row", r =>
                {
                    r.Victory = Make<ValueDisplay>("Victory", null, r.transform);
                    r.Defeat = Make<ValueDisplay>("Defeat", null, r.transform);
                    r.Victory.gameObject.SetActive(false);
                    r.Defeat.gameObject.SetActive(false);
                }, l.transform);
                l.RowPrefab.gameObject.SetActive(false);
                l.Content = l.transform;
            }, history.Prefab.transform);
            windows.Add(history);
            windows.Add(Window<BoughtCurrencyController>(WindowID.BoughtCurrencyWindow, parent, false));
            windows.Add(Window<TournamentResultWindow>(WindowID.TournamentResultWindow, parent, false,
                w => w.RewardDisplay = Make<CurrencyDisplay>("Reward", null, w.transform)));
            // The windows the rows open (their controllers are not among the game's scripts).
            windows.Add(Window<BaseWindowController>(WindowID.PlayerInformation, parent, false));
            windows.Add(Window<BaseWindowController>(WindowID.OpponentLoadoutWindow, parent, false));
        }

        static partial void AddLeaderboardMainScreen(Transform screen)
        {
            OpenWindowButton("ButtonLeaderboard", WindowID.LeaderboardWindow, screen);
            OpenWindowButton("ButtonMatchHistory", WindowID.MatchHistoryWindow, screen);
            var flags = DataFile("ClanFlags.json");
            Make<ClanDisplay>("Clan", c =>
            {
                c.Badge = Make<BadgeShow>("Badge", b => b.data = Engine.LoadAsset<ClanFlagData>(d =>
                {
                    d.Colors = flags["Colors"].ToObject<Color[]>();
                    d.Patterns = flags["Patterns"].Select(p => p.Type == JTokenType.Null ? null : Resources.Load<Sprite>("Clan/" + p)).ToArray();
                    d.Symbols = flags["Symbols"].Select(p => p.Type == JTokenType.Null ? null : Resources.Load<Sprite>("Clan/" + p)).ToArray();
                }), c.transform);
                c.MemberPrefab = Make<FlagDisplayMember>("Member", null, c.transform);
                c.MemberPrefab.gameObject.SetActive(false);
            }, screen);
        }

        /// <summary>A button that opens a window: the game's own OpenWindowButton on it.</summary>
        private static void OpenWindowButton(string name, WindowID id, Transform screen)
        {
            Make<OpenWindowButton>(name, b =>
            {
                b.gameObject.AddComponent<Button>();
                b.WindowID = id;
            }, screen);
        }

        /// <summary>The board's list with its row template (inactive, as a prefab is).</summary>
        private static void BoardList(LeaderboardType board, Transform window)
        {
            Make<LeaderboardList>(board + "Entries", l =>
            {
                l.Board = board;
                l.RowPrefab = Make<LeaderboardEntryDisplay>("Row", null, l.transform);
                l.RowPrefab.gameObject.SetActive(false);
                l.Content = l.transform;
            }, window);
        }
    }
}
