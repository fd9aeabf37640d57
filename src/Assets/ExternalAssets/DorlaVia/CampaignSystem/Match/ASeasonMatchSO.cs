using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    /// <summary>
    /// The saved state of one match of a season, kept under the match's ID.
    /// </summary>
    [Serializable]
    public abstract class ASeasonMatchSO
    {
        public string ID;

        /// <summary>
        /// The stars the player has won in this match.
        /// </summary>
        public int UnlockedStars;

        public virtual void WriteDefaults()
        {
            UnlockedStars = 0;
        }

        /// <summary>
        /// Back to a match not yet played; the ID stays.
        /// </summary>
        public void Reset()
        {
            WriteDefaults();
        }
    }
}
