using System.Collections.Generic;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Windows.Leaderboard
{
    /// <summary>
    /// The board's list: one row (a copy of RowPrefab under Content) for every entry the board
    /// loaded, in its order, and the player's own entry after them when the page did not hold it.
    /// It redraws each time the board refreshes the player's entry, which follows every load.
    /// </summary>
    public class LeaderboardList : MonoBehaviour
    {
        public LeaderboardType Board;
        public LeaderboardEntryDisplay RowPrefab;
        public Transform Content;

        private readonly List<LeaderboardEntryDisplay> _rows = new List<LeaderboardEntryDisplay>();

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
            var board = Leaderboards.Instance.GetLeaderboard(Board);
            var entries = board.Entries != null ? new List<PlayerLeaderboardEntry>(board.Entries) : new List<PlayerLeaderboardEntry>();
            if (board.OwnEntry != null && !entries.Contains(board.OwnEntry))
                entries.Add(board.OwnEntry);
            while (_rows.Count < entries.Count)
                _rows.Add(Instantiate(RowPrefab, Content));
            for (int i = 0; i < _rows.Count; i++)
            {
                _rows[i].gameObject.SetActive(i < entries.Count);
                if (i < entries.Count)
                    _rows[i].Initialize(entries[i]);
            }
        }
    }
}
