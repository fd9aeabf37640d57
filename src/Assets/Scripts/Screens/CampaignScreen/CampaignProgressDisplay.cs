/*
 * Writes season.GetNumOfUnlockedStars() into StarsText as plain digits, and only when
 * SetProgressDisplay is called; nothing refreshes it in between.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    /// <summary>
    /// The stars won in a season.
    /// </summary>
    public class CampaignProgressDisplay : MonoBehaviour
    {
        public TextMeshProUGUI StarsText;

        public void SetProgressDisplay(ASeason season)
        {
            StarsText.text = season.GetNumOfUnlockedStars().ToString();
        }
    }
}
