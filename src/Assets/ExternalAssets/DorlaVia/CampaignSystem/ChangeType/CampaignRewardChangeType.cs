namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    /// <summary>
    /// A change of a season reward: its saved state was replaced (Explicit), or it was unlocked or
    /// claimed.
    /// </summary>
    public enum CampaignRewardChangeType
    {
        Explicit,
        Unlocked,
        Claimed
    }
}
