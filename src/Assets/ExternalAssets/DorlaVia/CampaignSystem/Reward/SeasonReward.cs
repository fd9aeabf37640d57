/*
 * Concrete season reward that adds the MultiReward to grant and the Sprite shown for it.
 */
using System;
using Assets.Scripts.Data.ConditionalReward;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    [Serializable]
    public class SeasonReward : ASeasonReward
    {
        public MultiReward Reward;
        public Sprite RewardIcon;
    }
}
