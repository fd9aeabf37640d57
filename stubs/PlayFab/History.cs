// Stand-in for the PlayFab cloud scripts' match history (part of the in-memory server in PlayFab.cs):
// each league result ("TmpMatchResult", not a tournament's) is kept in the player's data
// ("MatchHistory", a list oldest first) from the call's arguments and its answer; "updateRevenge"
// marks a kept match as revenged.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        /// <summary>
        /// Keeps the league match: its id, the opponent and the opponent's country, the score (cards
        /// each side knocked out), the crowns won ("WinnerP") or lost ("LoserP"), and whether it
        /// was itself a revenge. Answers the result's answer.
        /// </summary>
        private static object RecordLeagueMatch(string player, object parameter, object answer)
        {
            var result = (JsonObject)answer;
            if (Arg(parameter, "Tournament") == "True")
                return answer;
            var history = History(player);
            string opponent = Arg(parameter, "OpponentId");
            bool won = Arg(parameter, "Won") == "True";
            history.Add(new JObject
            {
                { "Id", history.Count + 1 }, { "OpponentId", opponent },
                { "Country", opponent != null ? LocationOf(opponent) : "" },
                { "Score", Arg(parameter, "OpponentLostCards") + ":" + Arg(parameter, "PlayerLostCards") },
                { "Crowns", Convert.ToInt64(result[won ? "WinnerP" : "LoserP"]) },
                { "Revenge", Arg(parameter, "Revenge") == "True" }
            });
            DataOf(player)["MatchHistory"] = history.ToString(Formatting.None);
            return answer;
        }

        private static JArray History(string player)
        {
            string history;
            return DataOf(player).TryGetValue("MatchHistory", out history) ? JArray.Parse(history) : new JArray();
        }

        /// <summary>"updateRevenge": the kept match "Id" is revenged.</summary>
        private static object UpdateRevenge(string player, object parameter)
        {
            var history = History(player);
            foreach (var match in history.Where(m => (string)m["Id"] == Arg(parameter, "Id")))
                match["Revenge"] = true;
            DataOf(player)["MatchHistory"] = history.ToString(Formatting.None);
            return null;
        }
    }
}
