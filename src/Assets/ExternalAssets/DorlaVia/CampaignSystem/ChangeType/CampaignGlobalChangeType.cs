namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    /// <summary>
    /// A change of the campaign as a whole, sent by the seasons to their manager. UNDEFINED stands
    /// for any change that has no kind of its own.
    /// </summary>
    public enum CampaignGlobalChangeType
    {
        UNDEFINED,
        MatchUnlock,
        RewardClaimed,
        CampaignUnlock,
        SeasonStars,
        TotalStars
    }
}
