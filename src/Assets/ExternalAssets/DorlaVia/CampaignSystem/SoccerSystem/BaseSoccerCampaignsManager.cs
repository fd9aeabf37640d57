/*
 * Turns a season and match pair into a match launch for the soccer campaign. StartCurrentMatch
 * asks the base manager for the current pair, refuses locked matches and hands off to StartMatch.
 * StartMatch resolves level settings through the virtual GetCampaignLevelSettings, and the
 * overload taking settings records the pair in the global campaign data, logs each chosen position
 * card and switches to the level screen. Because Start is empty here, the base setup runs only
 * when InitializeLinks is called.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class BaseSoccerCampaignsManager : ACampaignsManager
    {
        #region Helper Methods

        /// <summary>
        /// The explicit cast throws InvalidCastException if the season found is not a SoccerSeason,
        /// while a null season comes back as null.
        /// </summary>
        public SoccerSeason GetSoccerSeason(string seasonID)
        {
            return (SoccerSeason) GetSeason(seasonID);
        }

        public SoccerMatch GetSoccerSeasonMatch(string seasonID, string matchID)
        {
            return (SoccerMatch) GetSeasonMatch(seasonID, matchID);
        }

        /// <summary>
        /// Returns false when there is no current match, when either ID is null or empty, when the
        /// match is locked, or when StartMatch fails.
        /// </summary>
        public bool StartCurrentMatch()
        {
            if (GetCurrentMatch(out var seasonID, out var matchID))
            {
                if (!string.IsNullOrEmpty(seasonID) && !string.IsNullOrEmpty(matchID))
                {
                    var match = GetSeason(seasonID).GetSeasonMatch(matchID);
                    if (match.IsLocked) return false;
                    return StartMatch(seasonID, matchID);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null here, so StartMatch(seasonID, matchID) logs a warning and returns false
        /// unless a subclass overrides this.
        /// </summary>
        public virtual ICampaignLevelSettings GetCampaignLevelSettings(string seasonID, string matchID)
        {
            return null;
        }

        #endregion

        #region Match Control

        public override bool StartMatch(string seasonID, string matchID)
        {
            var lvlSettings = GetCampaignLevelSettings(seasonID, matchID);
            if (lvlSettings == null)
            {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }

            return StartMatch(lvlSettings);
        }

        public bool StartMatch(ICampaignLevelSettings lvlSettings)
        {
            if (lvlSettings == null) return false;

            // The as cast passes null when the settings object is not a CampaignLevelSettings.
            Singleton<PlayfabManager>.Instance.OnMatchStarting(lvlSettings as CampaignLevelSettings);

            // Records in the shared global data which season and match are being played, before
            // the screen changes.
            GlobalData.CampaignGlobalData.LastCampID = lvlSettings.SeasonID;
            GlobalData.CampaignGlobalData.LastCampMatchID = lvlSettings.MatchID;

            // Each of the four position slots is logged only when a card is assigned, that is when
            // its enum ID is not CardID.NONE.
            if (GlobalData.CampaignGlobalData.AttackerEnumID != CardID.NONE)
                FirebaseManager.LogPlayerUsedCards(GlobalData.CampaignGlobalData.AttackerID);

            if (GlobalData.CampaignGlobalData.DefenderEnumID != CardID.NONE)
                FirebaseManager.LogPlayerUsedCards(GlobalData.CampaignGlobalData.DefenderID);

            if (GlobalData.CampaignGlobalData.MidfielderEnumID != CardID.NONE)
                FirebaseManager.LogPlayerUsedCards(GlobalData.CampaignGlobalData.MidfielderID);

            if (GlobalData.CampaignGlobalData.GoalKeeperEnumID != CardID.NONE)
                FirebaseManager.LogPlayerUsedCards(GlobalData.CampaignGlobalData.GoalKeeperID);

            ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, lvlSettings);
            return true;
        }

        #endregion

        #region Unity

        /// <summary>
        /// Left empty so the base Start setup does not run automatically; InitializeLinks runs it
        /// on demand.
        /// </summary>
        protected override void Start()
        {
        }

        /// <summary>
        /// Runs the base class Start; callers must invoke this themselves because Start does
        /// nothing in this class.
        /// </summary>
        public void InitializeLinks()
        {
            base.Start();
        }

        #endregion
    }
}
