using System;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    /// <summary>
    /// An opponent card of a campaign match: which card, at which level, and how many copies of it
    /// the opponent team may hold.
    /// </summary>
    [Serializable]
    public class CampaignOpponent
    {
        public CardID ID;
        public int BaseLevel = 1;
        public int MaxCount = 1;
    }
}
