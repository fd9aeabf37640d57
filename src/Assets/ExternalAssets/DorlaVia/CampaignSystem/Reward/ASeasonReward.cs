/*
 * Base class for a season reward whose unlocked and claimed state lives in a linked
 * SeasonRewardSO. Linking to a campaign manager subscribes to the season requirement, and when the
 * requirement reports an unlock, the SO is marked unlocked. Change events from the SO, and any
 * replacement of the SO, are re-dispatched through one Signal that carries this reward and the
 * change type. Without an SO, every query reports false and the setters do nothing.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    [Serializable]
    public abstract class ASeasonReward
    {
        public CampaignRewardPresetID PresetID;
        public SeasonStarRequirement CompletionSeasonRequirement;

        /// <summary>
        /// Holds the persistent state. The unlocked and claimed members below read and write
        /// through it.
        /// </summary>
        [SerializeField] private SeasonRewardSO _seasonRewardSO;
        
        private readonly Signal<ASeasonReward,CampaignRewardChangeType> _changeSignal = new Signal<ASeasonReward, CampaignRewardChangeType>();

        public bool IsRequirementCompleted
        {
            get
            {
                if (_seasonRewardSO != null)
                {
                    return _seasonRewardSO.Unlocked;
                }

                return false;
            }
            private set
            {
                if (_seasonRewardSO != null)
                {
                    _seasonRewardSO.Unlocked = value;
                }
            }
        }

        public SeasonRewardSO SeasonRewardSO
        {
            get { return _seasonRewardSO; }
            // Unsubscribes from the old SO first, so its events stop reaching this reward. It then
            // subscribes to the new one and dispatches Explicit, even when the value is null or
            // unchanged.
            set
            {
                if (_seasonRewardSO != null)
                {
                    _seasonRewardSO.OnChangeEvent -= OnRewardClaimedChange;
                }

                _seasonRewardSO = value;

                if (_seasonRewardSO != null)
                {
                    _seasonRewardSO.OnChangeEvent += OnRewardClaimedChange;
                }

                DispatchChangeSignal(CampaignRewardChangeType.Explicit);
            }
        }

        public Signal<ASeasonReward, CampaignRewardChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }

        public void DispatchChangeSignal(CampaignRewardChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }

        public void LinkRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // The handler is subscribed before linking, so any unlock event raised while linking
            // already reaches it. A second call adds a second subscription, but the handler only
            // ever sets the flag once.
            CompletionSeasonRequirement.OnUnlockEvent += OnRequirementsChange;
            CompletionSeasonRequirement.LinkToSourceObject(aCampaignsManager);
        }

        private void OnRequirementsChange()
        {
            // Unlocks only when an SO is present and not yet unlocked, and the requirement is both
            // enabled and unlocked. Nothing here sets the flag back to false.
            if (_seasonRewardSO != null)
            {
                if (_seasonRewardSO.Unlocked == false)
                {
                    if (CompletionSeasonRequirement.Enabled)
                    {
                        if (CompletionSeasonRequirement.Unlocked)
                        {
                            IsRequirementCompleted = true;
                        }
                    }
                }
            }
        }

        public bool IsClaimed()
        {
            if (_seasonRewardSO == null)
            {
                return false;
            }

            return _seasonRewardSO.Claimed;
        }

        /// <summary>
        /// Returns false only when there is no SO. Asking for the current state returns true
        /// without a write, and any other value is written and also returns true.
        /// </summary>
        public bool SetClaimed(bool state)
        {
            if (_seasonRewardSO == null)
            {
                return false;
            }

            if (_seasonRewardSO.Claimed == state)
            {
                return true;
            }

            _seasonRewardSO.Claimed = state;

            return true;
        }

        /// <summary>
        /// Passes the SO's change type on unchanged to the reward's own listeners.
        /// </summary>
        private void OnRewardClaimedChange(CampaignRewardChangeType changeType)
        {
            DispatchChangeSignal(changeType);
        }
    }
}
