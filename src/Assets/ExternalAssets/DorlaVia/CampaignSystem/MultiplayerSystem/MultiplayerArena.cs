/*
 * Serialized per-match data for a multiplayer arena: power-up preset and cap, opponent scale and
 * shields, and level objects.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.SoccerMatchManager;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class MultiplayerArena : ASeasonMatch
    {
        public PowerUpPreset PowerUpPreset;
        /// <summary>
        /// The Range attribute limits the inspector slider to between 1 and 4. The default is 1.
        /// </summary>
        [Range(1f, 4f)] public float OpponentScale = 1f;
        public int MaxPowerUps = 2;
        public int OpponentShields = 5;
        public List<LevelObjectID> LevelObjects = new List<LevelObjectID>();
    }
}
