using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.Scripts.HUD
{
    /// <summary>
    /// The opponent's flag in the match HUD: a league opponent shows its own country, a campaign
    /// opponent the country of the season being played.
    /// </summary>
    public class FlagDisplayOpponent : FlagDisplayMember
    {
        public void InitializeFromLevelSettings(LevelSettings settings)
        {
            CampaignLevelSettings campaignSettings = settings as CampaignLevelSettings;
            if (campaignSettings != null)
            {
                SoccerSeason season = (SoccerSeason) SoccerCampaignsManager.Instance.GetSeason(campaignSettings.SeasonID);
                SetFlag(season.Country);
            }
            else if (MultiplayerData.CurrentOpponent != null)
            {
                SetFlag(MultiplayerData.CurrentOpponent.Country);
            }
        }
    }
}
