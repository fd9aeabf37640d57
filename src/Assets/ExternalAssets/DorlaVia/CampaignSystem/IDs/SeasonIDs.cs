using Assets.Scripts.SoccerMatchManager;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    /// <summary>
    /// The campaign's seasons by their IDs.
    /// </summary>
    public static class SeasonIDs
    {
        /// <summary>
        /// The season's number in the campaign, 1 for the first; 0 when no season has this ID.
        /// </summary>
        public static int getIndex(string seasonID)
        {
            return SoccerCampaignsManager.Instance.GetSeasonIndex(seasonID) + 1;
        }
    }
}
