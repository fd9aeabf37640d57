namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    /// <summary>
    /// A change of one season, sent on the season's ChangeSignal.
    /// </summary>
    public enum CampaignChangeType
    {
        UNDEFINED,
        RewardClaimed
    }
}
