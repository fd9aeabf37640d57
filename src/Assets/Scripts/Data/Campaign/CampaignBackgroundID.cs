namespace Assets.Scripts.Data.Campaign
{
    /// <summary>
    /// Names the background art of a campaign season (SoccerSeason.Background), matched to its
    /// sprite by SoccerCampaignsManager.CampaignBackgrounds.
    /// </summary>
    public enum CampaignBackgroundID
    {
        Default
    }
}
