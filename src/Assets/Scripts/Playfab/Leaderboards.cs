/*
 * Builds the fixed set of leaderboards the game shows and maps each LeaderboardType to one of
 * them. It also copies the player's rank and crowns into PlayfabManager each time the
 * around-player board loads. Instance returns the object held by PlayfabManager, so every caller
 * shares the same boards and their cached rows.
 */
using Assets.Scripts.Playfab.Data;
using DorlaVia.Utils;
using System.Collections.Generic;

namespace Assets.Scripts.Playfab
{
    public class Leaderboards
    {
        //public so its easier to subscribe
        public Leaderboard Global;
        public Leaderboard Player;
        public Leaderboard Country;
        public Leaderboard TournamentDaily;
        public Leaderboard TournamentWeekly;
        public Leaderboard TournamentMonthly;

        public static Leaderboards Instance { get => PlayfabManager.Instance.Leaderboards; }

        Dictionary<LeaderboardType, Leaderboard> LeaderboardByType;

        public Leaderboards()
        {
            // Global, Country and Player share the MPPoints statistic. Global reads the top 100,
            // Player centres up to 100 rows on the player, and Country's last flag switches it to
            // the cloud script ranking.
            Global = new Leaderboard("MPPoints", false, 100);
            Country = new Leaderboard("MPPoints", true, 20, true);
            Player = new Leaderboard("MPPoints", true);
            TournamentDaily = new Leaderboard("tournament_daily_score", false);
            TournamentWeekly = new Leaderboard("tournament_weekly_score", false);
            TournamentMonthly = new Leaderboard("tournament_monthly_score", false);

            // Subscribed once, here, so every later load of Player updates the manager.
            Player.SignalOnLoaded.AddListener(OnPlayerLeaderboardLoaded);

            LeaderboardByType = new Dictionary<LeaderboardType, Leaderboard>
            {
                {LeaderboardType.Global, Global},
                {LeaderboardType.YourPos, Player},
                {LeaderboardType.Country, Country},
                {LeaderboardType.TournamentDaily, TournamentDaily},
                {LeaderboardType.TournamentWeekly, TournamentWeekly},
                {LeaderboardType.TournamentMonthly, TournamentMonthly},
                {LeaderboardType.none, null}
            }; 

        }

        void OnPlayerLeaderboardLoaded()
        {
            foreach (var entry in Player.Entries)
            {
                if (entry.PlayFabId == PlayfabManager.Instance.PlayfabId)
                {
                    // Positions are zero-based, so Position 0 is stored as rank 1. If the player
                    // has no row, rank and crowns keep their old values, but the loaded flag is
                    // still set.
                    PlayfabManager.Instance.PlayerPosition = entry.Position + 1;
                    PlayfabManager.Instance.Crowns = entry.StatValue;
                    break;
                }
            }
            PlayfabManager.bPlayerLeaderboardLoaded = true;

            PlayfabManager.Instance.UpdateLoadingProgress();
        }

        public Leaderboard GetLeaderboard(LeaderboardType type)
        {
            return LeaderboardByType[type];
        }
    }
}
