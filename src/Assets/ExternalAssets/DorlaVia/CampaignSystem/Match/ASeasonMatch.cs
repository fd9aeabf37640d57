using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    /// <summary>
    /// One match of a season: its ID, its level number, what unlocks it and its saved state (given
    /// by the season when it is initialized).
    /// </summary>
    [Serializable]
    public abstract class ASeasonMatch
    {
        public UniqueID UniqueID = new UniqueID();
        /// <summary>
        /// The match's level number in the campaign, as its map shows it.
        /// </summary>
        public int LevelNumber;
        public CrownsRequirement CrownsRequirement = new CrownsRequirement();
        public TotalStarRequirement TotalStarRequirement = new TotalStarRequirement();
        public SeasonStarRequirement SeasonRequirement = new SeasonStarRequirement();

        public ASeasonMatchSO MatchSO { get; set; }

        /// <summary>
        /// Locked while the crowns or an enabled star requirement are not reached.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return !CrownsRequirement.Unlocked
                    || (TotalStarRequirement.Enabled && !TotalStarRequirement.Unlocked)
                    || (SeasonRequirement.Enabled && !SeasonRequirement.Unlocked);
            }
        }

        /// <summary>
        /// The star requirements count the stars of the given campaign.
        /// </summary>
        public void LinkRequirements(ACampaignsManager campaign)
        {
            TotalStarRequirement.LinkToSourceObject(campaign);
            SeasonRequirement.LinkToSourceObject(campaign);
        }

        /// <summary>
        /// 0 until the season has given the match its saved state.
        /// </summary>
        public int GetNumberOfUnlockedStars()
        {
            return MatchSO != null ? MatchSO.UnlockedStars : 0;
        }
    }
}
