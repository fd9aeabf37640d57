using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Windows.Historyboard
{
    /// <summary>
    /// The match history's list: each time it shows, it asks the server for the player's past
    /// league matches and shows one row (a copy of RowPrefab under Content) per match, newest
    /// first, the player on the first side.
    /// </summary>
    public class HistoryboardList : MonoBehaviour
    {
        public HistoryboardEntryDisplay RowPrefab;
        public Transform Content;

        private readonly List<HistoryboardEntryDisplay> _rows = new List<HistoryboardEntryDisplay>();

        private void OnEnable()
        {
            PlayfabManager.Instance.GetMatchHistory(Show);
        }

        private void Show(JsonArray matches)
        {
            foreach (var row in _rows)
                Destroy(row.gameObject);
            _rows.Clear();
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                var match = (JsonObject)matches[i];
                string opponent = (string)match["OpponentId"];
                var row = Instantiate(RowPrefab, Content);
                row.Initialize(PlayfabManager.Instance.PlayerName ?? PlayfabManager.Instance.PlayfabId, opponent, (string)match["Score"],
                    Convert.ToInt32(match["Crowns"]), opponent, opponent, (bool)match["Revenge"], Convert.ToInt32(match["Id"]), (string)match["Country"], true);
                row.gameObject.SetActive(true);
                _rows.Add(row);
            }
        }
    }
}
