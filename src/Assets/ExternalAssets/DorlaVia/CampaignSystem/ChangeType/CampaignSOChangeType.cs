namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    /// <summary>
    /// A change in a season's saved state (ASeasonSO.OnChangeEvent).
    /// </summary>
    public enum CampaignSOChangeType
    {
        ClaimReward,
        Reset
    }
}
