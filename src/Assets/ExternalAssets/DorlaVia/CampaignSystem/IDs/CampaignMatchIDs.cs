namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    /// <summary>
    /// The IDs of a season's matches, the same in every season (the first match is CampMatch1).
    /// </summary>
    public static class CampaignMatchIDs
    {
        public enum ID
        {
            CampMatch1,
            CampMatch2,
            CampMatch3
        }

        public static string ToString(ID id)
        {
            return id.ToString();
        }
    }
}
