/*
 * Defines the conditions a soccer match can set for earning stars, and a ScriptableObject asset
 * holding two such conditions that can be created from the Unity asset menu.
 */
using System;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class StarRequirement
    {
        /// <summary>
        /// The kind of condition; how RequirementValue is read depends on which kind is chosen.
        /// </summary>
        public enum Requirement
        {
            Win,
            MinScoredGoals,
            MaxOpponentGoals,
            MaxPlayersEliminated
        }

        public Requirement RequirementType;
        public int RequirementValue;
    }

    /// <summary>
    /// Each asset holds exactly two requirements, Requrement1 and Requrement2.
    /// </summary>
    [CreateAssetMenu(fileName = "SoccerMatchStarsPreset", menuName = "DorlaVia/Presets/Soccer Match Stars Preset")]
    public class MatchStarsPreset : ScriptableObject
    {
        public StarRequirement Requrement1;
        public StarRequirement Requrement2;
    }
}
