/*
 * Holds the saved progress for one soccer match, adding a played flag to the base match progress.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using JsonDotNet.Extras.Attributes;
using Newtonsoft.Json;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerMatchSO : ASeasonMatchSO
    {
        public bool AlreadyPlayed;

        /// <summary>
        /// Runs the base defaults first, then clears AlreadyPlayed so a fresh match starts as
        /// unplayed.
        /// </summary>
        public override void WriteDefaults()
        {
            base.WriteDefaults();
            AlreadyPlayed = false;
        }
    }
}
