using System;
using DorlaVia.Unlockables.Requirements;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    /// <summary>
    /// Met when all the seasons of the linked campaign together have RequiredValue stars.
    /// </summary>
    [Serializable]
    public class TotalStarRequirement : AIntRequirement
    {
        [NonSerialized]
        private ACampaignsManager _source;

        /// <summary>
        /// 0 until linked.
        /// </summary>
        public override int SourceValue
        {
            get
            {
                int stars = 0;
                if (_source != null)
                {
                    _source.Seasons.ForEach(s => stars += s.GetNumOfUnlockedStars());
                }

                return stars;
            }
        }

        public void LinkToSourceObject(ACampaignsManager source)
        {
            _source = source;
        }
    }
}
