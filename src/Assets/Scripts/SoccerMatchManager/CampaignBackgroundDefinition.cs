/*
 * Serializable pairing of a campaign background ID with the sprite drawn for it.
 */
using System;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    [Serializable]
    public class CampaignBackgroundDefinition
    {
        public Data.Campaign.CampaignBackgroundID ID;
        public Sprite BackgroundSprite;
    }
}
