namespace Assets.ExternalAssets.DorlaVia.CampaignSystem
{
    /// <summary>
    /// Level settings of a match that belongs to a season of a campaign.
    /// </summary>
    public interface ICampaignLevelSettings
    {
        string SeasonID { get; set; }
        string MatchID { get; set; }
    }
}
