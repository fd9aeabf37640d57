using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using DorlaVia.Unlockables.Requirements;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    /// <summary>
    /// Met when the season SeasonID has RequiredValue stars. Once linked to the campaign manager it
    /// checks itself on every campaign change and raises OnUnlockEvent when it becomes met.
    /// </summary>
    [Serializable]
    public class SeasonStarRequirement : AIntRequirement
    {
        public string SeasonID;

        [NonSerialized]
        private ACampaignsManager _source;
        [NonSerialized]
        private bool _unlockReported;

        public event Action OnUnlockEvent;

        /// <summary>
        /// 0 until linked, or when the manager has no season SeasonID.
        /// </summary>
        public override int SourceValue
        {
            get
            {
                ASeason season = _source != null ? _source.GetSeason(SeasonID) : null;
                return season != null ? season.GetNumOfUnlockedStars() : 0;
            }
        }

        public void LinkToSourceObject(ACampaignsManager source)
        {
            _source = source;
            _source.OnDataChangeEvent += OnSourceChange;
            CheckUnlock();
        }

        private void OnSourceChange(CampaignGlobalChangeType changeType)
        {
            CheckUnlock();
        }

        private void CheckUnlock()
        {
            if (!_unlockReported && Unlocked)
            {
                _unlockReported = true;
                if (OnUnlockEvent != null)
                {
                    OnUnlockEvent();
                }
            }
        }
    }
}
