/*
 * Shows one season's summary for a scroller page: its 1-based number, cup icon and star progress,
 * plus an OK mark once a later season is the last unlocked one.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class CurrentCampaignDisplay : MonoBehaviour
    {
        public TextMeshProUGUI CampaignNumText;
        public CampaignProgressDisplay StarsDisplay;
        public Image CupImage;
        public Image OkImage;

        public void SetupCampaignDisplay(int scrollerPage)
        {
            if (CampaignNumText != null)
                CampaignNumText.text = (scrollerPage + 1).ToString();

            // The page number is taken as the season index. The season is read without a null
            // check, so the page must map to an existing season.
            ASeason season = SoccerCampaignsManager.Instance.GetSeason(scrollerPage);
            if (CupImage != null)
            {
                CupImage.sprite = season.SeasonIcon;
            }
            if (StarsDisplay != null)
                StarsDisplay.SetProgressDisplay(season);

            if (OkImage != null)
            {
                OkImage.gameObject.SetActive(SoccerCampaignsManager.Instance.GetSeasonIndex(SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID()) > scrollerPage);
            }
        }
    }
}
