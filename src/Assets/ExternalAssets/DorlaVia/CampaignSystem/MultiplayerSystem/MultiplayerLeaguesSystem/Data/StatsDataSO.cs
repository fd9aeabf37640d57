using System;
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
        }
    }
}
