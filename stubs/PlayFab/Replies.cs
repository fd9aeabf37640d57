// Stand-in for the PlayFab cloud scripts of the league and tournament match results ("TmpMatchResult",
// "BossMatchResult") and the tournament opponent ("GetTournamentOpponent", answered as the league
// opponent is: the player), part of the in-memory server in PlayFab.cs. The server plays no rating rule:
// the crowns it holds for the player (statistic "MPPoints") stay as they are, and no points are won or
// lost.
using System.Collections.Generic;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        static partial void AddMatchFunctions()
        {
            Functions["TmpMatchResult"] = (player, parameter) => RecordLeagueMatch(player, parameter, MatchResult(player, parameter));
            Functions["updateRevenge"] = UpdateRevenge;
            Functions["BossMatchResult"] = MatchResult;
            Functions["GetTournamentOpponent"] = GetOpponentTeam;
        }

        /// <summary>
        /// The call's "Won"; for a tournament match, no tokens won or lost and no matches counted
        /// (the server holds no count). Else the crowns held for the player (kept as its statistic, so the boards
        /// list the player) before and after the match, and the opponent's ("OpponentId"; a boss
        /// holds none); no change for the winner ("WinnerP") or the loser ("LoserP").
        /// </summary>
        private static object MatchResult(string player, object parameter)
        {
            var args = (IDictionary<string, object>)parameter;
            object tournament;
            if (args.TryGetValue("Tournament", out tournament) && (bool)tournament)
                return new JsonObject { { "Won", args["Won"] }, { "tokenDiff", 0L }, { "dailyMatches", 0L } };
            int crowns = CrownsOf(player);
            SetStatistic(player, "MPPoints", crowns);
            object opponent;
            int opponentCrowns = args.TryGetValue("OpponentId", out opponent) ? CrownsOf((string)opponent) : 0;
            return new JsonObject
            {
                { "Won", args["Won"] }, { "MPPoints", (long)crowns }, { "OrigOwnPts", (long)crowns },
                { "OrigOppPts", (long)opponentCrowns }, { "DiffPts", 0L }, { "WinnerP", 0L }, { "LoserP", 0L }
            };
        }

        private static int CrownsOf(string player)
        {
            Dictionary<string, int> statistics;
            int crowns;
            return Statistics.TryGetValue(player, out statistics) && statistics.TryGetValue("MPPoints", out crowns) ? crowns : 0;
        }
    }
}
