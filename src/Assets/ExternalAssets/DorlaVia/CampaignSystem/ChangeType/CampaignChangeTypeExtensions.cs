/*
 * Maps change kinds upward, from a saved-state change to a campaign change and from a campaign or
 * reward change to a global change. Only a claimed reward has a counterpart at each level; every
 * other kind maps to UNDEFINED.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    /// <summary>
    /// Turns a change of a saved state or of a reward into the season-level and the campaign-level
    /// kind of change.
    /// </summary>
    public static class CampaignChangeTypeExtensions
    {
        public static CampaignChangeType ToCampaignType(this CampaignSOChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignSOChangeType.ClaimReward:
                    return CampaignChangeType.RewardClaimed;
                default:
                    // Any other saved-state change, including a value added to the enum later,
                    // falls through to UNDEFINED.
                    return CampaignChangeType.UNDEFINED;
            }
        }

        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignChangeType.RewardClaimed:
                    return CampaignGlobalChangeType.RewardClaimed;
                default:
                    return CampaignGlobalChangeType.UNDEFINED;
            }
        }

        /// <summary>
        /// A claimed reward maps to the same global kind as a campaign's RewardClaimed, so
        /// listeners see one kind for both sources.
        /// </summary>
        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignRewardChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignRewardChangeType.Claimed:
                    return CampaignGlobalChangeType.RewardClaimed;
                default:
                    return CampaignGlobalChangeType.UNDEFINED;
            }
        }
    }
}
