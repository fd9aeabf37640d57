using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    /// <summary>
    /// The IDs of the campaign's seasons, in their order.
    /// </summary>
    public static class SeasonIDs
    {
        public enum ID
        {
            Season1,
            Season2
        }

        /// <summary>
        /// The season's place in the order; -1 for an unknown ID.
        /// </summary>
        public static int getIndex(string seasonID)
        {
            return Array.IndexOf(Enum.GetNames(typeof(ID)), seasonID);
        }
    }
}
