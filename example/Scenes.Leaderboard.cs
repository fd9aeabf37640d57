using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Leaderboard;
using DorlaVia.Timer;
using DorlaVia.Utils;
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
            var row = Make<LeaderboardEntryDisplay>("OwnEntry", null, leaderboard.Prefab.transform);
            Make<OwnEntryRow>("Entries", r => { r.Board = LeaderboardType.Global; r.Row = row; }, leaderboard.Prefab.transform);
            windows.Add(leaderboard);

            windows.Add(Window<HistoryboardWindowController>(WindowID.MatchHistoryWindow, parent, false));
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

        /// <summary>
        /// The board's list view is not among the game's scripts: in its place, the row shows the
        /// player's own entry each time the board refreshes it.
        /// </summary>
        public class OwnEntryRow : MonoBehaviour
        {
            public LeaderboardType Board;
            public LeaderboardEntryDisplay Row;

            private void OnEnable()
            {
                Leaderboards.Instance.GetLeaderboard(Board).SignalOnOwnPositionRefreshed.AddListener(Show);
                Show();
            }

            private void OnDisable()
            {
                Leaderboards.Instance.GetLeaderboard(Board).SignalOnOwnPositionRefreshed.RemoveListener(Show);
            }

            private void Show()
            {
                Row.Initialize(Leaderboards.Instance.GetLeaderboard(Board).OwnEntry);
            }
        }
    }
}
