namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    /// <summary>
    /// Names a season reward's preset (ASeasonReward.PresetID).
    /// </summary>
    public enum CampaignRewardPresetID
    {
        Undefined
    }
}
