/*
 * Holds a reward's ID and its unlocked and claimed flags in serialized fields, and raises a change
 * event only when a setter actually changes a flag.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    [Serializable]
    public class SeasonRewardSO
    {
        public string ID;

        [SerializeField]
        private bool _unlocked;
        [SerializeField]
        private bool _claimed;

        public bool Unlocked
        {
            get { return _unlocked; }
            set { SetUnlocked(value); }
        }

        public bool Claimed
        {
            get { return _claimed; }
            set { SetClaimed(value); }
        }

        private event Action<CampaignRewardChangeType> ChangeEvent;
        /// <summary>
        /// Exposes the event's delegate, so assigning replaces every subscriber, while += reads,
        /// combines and writes it back.
        /// </summary>
        public Action<CampaignRewardChangeType> OnChangeEvent
        {
            get { return ChangeEvent; }
            set { ChangeEvent = value; }
        }

        public SeasonRewardSO() { }

        /// <summary>
        /// Claimed goes through its setter, but no handler can be attached yet, so new
        /// SeasonRewardSO("x", true) sets _claimed without raising an event.
        /// </summary>
        public SeasonRewardSO(string id, bool claimed)
        {
            ID = id;
            Claimed = claimed;
        }

        private void SetUnlocked(bool unlocked)
        {
            // Setting the same value again, such as Unlocked = true twice, raises nothing the
            // second time.
            if (_unlocked != unlocked)
            {
                _unlocked = unlocked;
                if (ChangeEvent != null) { ChangeEvent(CampaignRewardChangeType.Unlocked); }
            }
        }

        private void SetClaimed(bool claimed)
        {
            if (_claimed != claimed)
            {
                _claimed = claimed;
                if (ChangeEvent != null) { ChangeEvent(CampaignRewardChangeType.Claimed); }
            }
        }
    }
}
