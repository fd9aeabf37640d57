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
        public int MatchesWonMultiplayer;

        public override void WriteDefaults()
        {
            MatchesWonMultiplayer = 0;
        }
    }
}
