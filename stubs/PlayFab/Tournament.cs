// Stand-in for the PlayFab cloud script that gives the player the reward of a finished tournament
// ("SetTournamentReward"), part of the in-memory server in PlayFab.cs. A tournament board (statistic
// "tournament_daily_score", "tournament_weekly_score" or "tournament_monthly_score") has ended once
// its reset time has passed; the diamonds for a place on it are the title's data "TournamentRewards"
// (TitleData.json, next to the game's code).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        /// <summary>
        /// The first ended board on which the player holds a score: its period ("type"), the
        /// player's place on it from 1 ("rank") and the diamonds the title's data gives that place
        /// ("reward", none past its list), added to the player's currency. The player's score then
        /// leaves the board, so a result is given once; with none, an empty answer.
        /// </summary>
        private static object TournamentReward(string player, object parameter)
        {
            foreach (var type in new[] { "daily", "weekly", "monthly" })
            {
                string board = "tournament_" + type + "_score";
                DateTime? end = NextResetOf(board);
                if (end == null || end > DateTime.UtcNow || !Statistics.ContainsKey(player) || !Statistics[player].ContainsKey(board))
                    continue;
                int rank = Ranking(board, null, null).FindIndex(e => e.PlayFabId == player) + 1;
                Statistics[player].Remove(board);
                string rewards;
                var places = TitleData.TryGetValue("TournamentRewards", out rewards) ? JObject.Parse(rewards)[type] : null;
                int reward = places != null && rank <= places.Count() ? (int)places[rank - 1] : 0;
                ChangeCurrency(player, "DI", reward);
                return new JsonObject { { "type", type }, { "rank", (long)rank }, { "reward", (long)reward } };
            }
            return new JsonObject();
        }
    }
}
