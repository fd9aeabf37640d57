using System;
using Assets.Scripts.Playfab;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    /// <summary>
    /// The crowns a player needs to play a match; met while the player's crowns reach it.
    /// </summary>
    [Serializable]
    public class CrownsRequirement
    {
        public int CrownsToUnlock;

        public bool Unlocked
        {
            get { return PlayfabManager.Instance.Crowns >= CrownsToUnlock; }
        }
    }
}
