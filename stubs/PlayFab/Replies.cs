// Stand-in for the PlayFab cloud scripts of the league and tournament match results ("TmpMatchResult",
// "BossMatchResult") and the tournament opponent ("GetTournamentOpponent", answered as the league
// opponent is: the player), part of the in-memory server in PlayFab.cs. The server plays no rating rule:
// the crowns a winner gains ("WinnerP") or a loser gets ("LoserP", negative) and the tokens a
// tournament match gives ("TokenWin", "TokenLoss") are the title's data "MatchPoints"; the player's
// crowns (statistic "MPPoints", never below 0), tokens (the tournament boards' statistics) and tournament matches
// ("dailyMatches") are kept in the player's statistics.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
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
        /// The call's "Won"; for a tournament match, the tokens won or lost ("tokenDiff", added to each
        /// tournament board's statistic) and the matches counted ("dailyMatches"). Else the crowns held
        /// for the player before and after the match (kept as its statistic, so the boards list the
        /// player), the opponent's ("OpponentId"; a boss holds none), the player's change ("DiffPts"),
        /// and the winner's gain ("WinnerP") and the loser's ("LoserP").
        /// </summary>
        private static object MatchResult(string player, object parameter)
        {
            var args = (IDictionary<string, object>)parameter;
            string held;
            var points = TitleData.TryGetValue("MatchPoints", out held) ? JObject.Parse(held) : new JObject();
            bool won = (bool)args["Won"];
            object tournament;
            if (args.TryGetValue("Tournament", out tournament) && (bool)tournament)
            {
                int tokens = (int?)points[won ? "TokenWin" : "TokenLoss"] ?? 0;
                foreach (var board in new[] { "tournament_daily_score", "tournament_weekly_score", "tournament_monthly_score" })
                    SetStatistic(player, board, StatisticOf(player, board) + tokens);
                SetStatistic(player, "dailyMatches", StatisticOf(player, "dailyMatches") + 1);
                return new JsonObject { { "Won", args["Won"] }, { "tokenDiff", (long)tokens }, { "dailyMatches", (long)StatisticOf(player, "dailyMatches") } };
            }
            int crowns = CrownsOf(player);
            long winner = (long?)points["WinnerP"] ?? 0, loser = (long?)points["LoserP"] ?? 0;
            object opponent;
            int opponentCrowns = args.TryGetValue("OpponentId", out opponent) ? CrownsOf((string)opponent) : 0;
            long change = won ? winner : loser;
            SetStatistic(player, "MPPoints", Math.Max(0, crowns + (int)change));
            return new JsonObject
            {
                { "Won", args["Won"] }, { "MPPoints", (long)CrownsOf(player) }, { "OrigOwnPts", (long)crowns },
                { "OrigOppPts", (long)opponentCrowns }, { "DiffPts", change }, { "WinnerP", winner }, { "LoserP", loser }
            };
        }

        private static int StatisticOf(string player, string statisticName)
        {
            Dictionary<string, int> statistics;
            int value;
            return Statistics.TryGetValue(player, out statistics) && statistics.TryGetValue(statisticName, out value) ? value : 0;
        }

        private static int CrownsOf(string player)
        {
            return StatisticOf(player, "MPPoints");
        }
    }
}
