using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Saving;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem.MultiplayerLeaguesSystem.Data
{
    /// <summary>
    /// The player's saved match statistics (GlobalData.StatsDS).
    /// </summary>
    [Serializable]
    public class StatsDataSO : ASaveObject
    {
        public int MatchesPlayedMultiplayer;
        public int MatchesWonMultiplayer;
        public int MatchesLostMultiplayer;
        public int MatchesPlayedCampaign;
        public int MatchesWonCampaign;
        public int MatchesLostCampaign;

        /// <summary>
        /// League matches played toward the AI's difficulty (MultiplayerLeaguesManager).
        /// </summary>
        public int TimerMatchesPlayed;

        /// <summary>
        /// Skulls collected for the skull chest, and those the last match added.
        /// </summary>
        public int ChestSkulls;
        public int ChestSkullsAdded;

        public int CardUpgraded;

        /// <summary>
        /// How often each cross-promoted game has been shown, and the most shows a game gets.
        /// </summary>
        public List<CrossPromoInfo> NumOfShowedPromo = new List<CrossPromoInfo>();

        public int MAX_PROMO_SHOW
        {
            get { return 3; }
        }

        public int MatchesPlayedTotal
        {
            get { return MatchesPlayedMultiplayer + MatchesPlayedCampaign; }
        }

        public override void WriteDefaults()
        {
            MatchesPlayedMultiplayer = 0;
            MatchesWonMultiplayer = 0;
            MatchesLostMultiplayer = 0;
            MatchesPlayedCampaign = 0;
            MatchesWonCampaign = 0;
            MatchesLostCampaign = 0;
            TimerMatchesPlayed = 0;
            ChestSkulls = 0;
            ChestSkullsAdded = 0;
            CardUpgraded = 0;
            NumOfShowedPromo = new List<CrossPromoInfo>();
        }
    }
}
