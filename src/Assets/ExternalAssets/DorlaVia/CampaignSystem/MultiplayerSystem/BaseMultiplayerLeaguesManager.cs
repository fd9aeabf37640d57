/*
 * Starts multiplayer league matches and maps crown counts to league indices. StartCurrentMatch and
 * StartTournamentMatch read the current season and match through GetCurrentMatch and refuse a
 * locked match. They then ask the virtual GetMultiplayerLevelSettings for settings and pass them
 * to StartMatch(ICampaignLevelSettings). That method records the IDs in the global campaign data,
 * logs each filled card slot to Firebase and opens the level screen. The tournament path sets
 * IsTournament on the settings before that last step. The two index lookups walk Seasons in list
 * order and stop at the first season whose first match needs more crowns than given.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class BaseMultiplayerLeaguesManager : ACampaignsManager
    {
        /// <summary>
        /// Getter for MultiplayerLeague BY ID
        /// </summary>
        public MultiplayerLeague GetMultiplayerLeague(string seasonID)
        {
            // A direct cast: a season of another type throws InvalidCastException, while null
            // passes through as null.
            return (MultiplayerLeague) GetSeason(seasonID);
        }

        /// <summary>
        /// Getter for MultiplayerArena BY season ID and match ID
        /// </summary>
        public MultiplayerArena GetMultiplayerLeagueArena(string seasonID, string matchID)
        {
            // Same cast rule as above, applied to the match found in the season.
            return (MultiplayerArena) GetSeasonMatch(seasonID, matchID);
        }

        public bool StartCurrentMatch()
        {
             string seasonID;
             string matchID;

            // Both IDs must be non-empty before the match is looked up.
            if (GetCurrentMatch(out seasonID, out matchID))
            {
                if (string.IsNullOrEmpty(seasonID) == false
                    && string.IsNullOrEmpty(matchID) == false)
                {
                    ASeasonMatch seasonMatch = GetSeason(seasonID).GetSeasonMatch(matchID);
                    // A locked match is refused without changing any state.
                    if (seasonMatch.IsLocked)
                    {
                        return false;
                    }

                    // Goes through the virtual StartMatch(string, string), so the level settings
                    // come from GetMultiplayerLevelSettings.
                    return StartMatch(seasonID, matchID);
                }
            }

            return false;
        }

        public bool StartTournamentMatch()
        {
            string seasonID;
            string matchID;

            if (GetCurrentMatch(out seasonID, out matchID))
            {
                if (string.IsNullOrEmpty(seasonID) == false
                    && string.IsNullOrEmpty(matchID) == false)
                {
                    ASeasonMatch seasonMatch = GetSeason(seasonID).GetSeasonMatch(matchID);
                    if (seasonMatch.IsLocked)
                    {
                        return false;
                    }

                    // This call is the only difference from StartCurrentMatch: it marks the
                    // settings as a tournament before the screen change.
                    return StartTournamentMatch(seasonID, matchID);
                }
            }

            return false;
        }

        /// <summary>
        /// The base returns null, so every start path here logs and returns false unless a subclass
        /// overrides this.
        /// </summary>
        public virtual ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            return null;
        }

        public bool StartMatch()
        {
            string currentSeasonID;
            string currentMatchID;
            // The bool result is not checked, so the IDs are passed on whatever GetCurrentMatch
            // returns.
            GetCurrentMatch(out currentSeasonID, out currentMatchID);

            // A direct cast, so an override that returns another ICampaignLevelSettings type
            // throws here.
            MultiplayerLevelSettings lvlSettings =
                (MultiplayerLevelSettings) GetMultiplayerLevelSettings(currentSeasonID, currentMatchID);

            if (lvlSettings == null)
            {
                // The opponent's card count only picks which error is logged; both branches return
                // false.
                if (MultiplayerData.CurrentOpponent.Cards.Count < 1)
                {
                    Debug.LogError("Loaded opponent with no cards!");
                    return false;
                }

                Debug.LogErrorFormat("Match '{0}' in season '{1}' could not be loaded.", currentMatchID,
                    currentSeasonID);
                return false;
            }

            // The settings are non-null here, so the inner call always succeeds and true is
            // returned.
            StartMatch(lvlSettings);
            return true;
        }

        public override bool StartMatch(string seasonID, string matchID)
        {
            ICampaignLevelSettings lvlSettings = GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }

            return StartMatch(lvlSettings);
        }

        public bool StartTournamentMatch(string seasonID, string matchID)
        {
            ICampaignLevelSettings lvlSettings = GetMultiplayerLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }

            MultiplayerLevelSettings multiplayerLevelSettings = lvlSettings as MultiplayerLevelSettings;

            // Set before StartMatch so the level screen receives settings already marked as a
            // tournament.
            multiplayerLevelSettings.IsTournament = true;

            return StartMatch(multiplayerLevelSettings);
        }

        public bool StartMatch(ICampaignLevelSettings lvlSettings)
        {
            if (lvlSettings == null)
            {
                return false;
            }

            CampaignGlobalSO campaignGlobal = GlobalData.CampaignGlobalData;
            // Stored as the last played season and match before the screen change.
            campaignGlobal.LastCampID = lvlSettings.SeasonID;
            campaignGlobal.LastCampMatchID = lvlSettings.MatchID;

            // Each of the four slots is logged only when its enum ID is not NONE, so empty
            // positions are skipped.
            if (campaignGlobal.AttackerEnumID != CardID.NONE)
            {
                FirebaseManager.LogPlayerUsedCards(campaignGlobal.AttackerID);
            }

            if (campaignGlobal.DefenderEnumID != CardID.NONE)
            {
                FirebaseManager.LogPlayerUsedCards(campaignGlobal.DefenderID);
            }

            if (campaignGlobal.MidfielderEnumID != CardID.NONE)
            {
                FirebaseManager.LogPlayerUsedCards(campaignGlobal.MidfielderID);
            }

            if (campaignGlobal.GoalKeeperEnumID != CardID.NONE)
            {
                FirebaseManager.LogPlayerUsedCards(campaignGlobal.GoalKeeperID);
            }

            // The settings object is handed to the level screen as its argument.
            Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, lvlSettings);

            return true;
        }

        /// <summary>
        /// Returns the index of the last season whose first match needs at most `stars` crowns.
        /// Thresholds 0, 100, 300: stars 0 gives 0, 150 gives 1, and 500 gives 2.
        /// </summary>
        public int GetUserLastUnlockedSeason(int stars)
        {
            // This is the fallback when no season's threshold exceeds the stars. With an empty
            // Seasons list the loop never runs and the result is -1.
            var seasonIndex = Seasons.Count - 1;

            for (var i = 0; i < Seasons.Count; i++)
            {
                var season = Seasons[i];
                var firstMatch = season.GetFirstMatch();
                if (stars < firstMatch.CrownsRequirement.CrownsToUnlock)
                {
                    // Clamped so that stars below even the first season's threshold still give
                    // index 0.
                    seasonIndex = Mathf.Max(i - 1, 0);
                    break;
                }
            }

            return seasonIndex;
        }

        /// <summary>
        /// Same search as GetUserLastUnlockedSeason, but each season is cast to MultiplayerLeague.
        /// With thresholds 0, 100, 300: 99 crowns stops at i=1 and gives 0, 100 crowns stops at i=2
        /// and gives 1, and 400 crowns falls through to Count-1 = 2.
        /// </summary>
        public int GetLeagueIndexByCrowns(int crowns)
        {
            for (var i = 0; i < Seasons.Count; i++)
            {
                var season = Seasons[i];
                // Throws InvalidCastException if any season in the list is not a
                // MultiplayerLeague.
                var multiplayerLeague = (MultiplayerLeague) season;
                var firstMatch = multiplayerLeague.GetFirstMatch();

                if (firstMatch.CrownsRequirement.CrownsToUnlock > crowns)
                {
                    return Mathf.Max(i - 1, 0);
                }
            }

            return Seasons.Count - 1;
        }
    }
}
