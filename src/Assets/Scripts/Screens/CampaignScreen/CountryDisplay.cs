/*
 * Fills the country banner for one scroller page: the 1-based page number, the country name taken
 * from a code-to-country table, a flag sprite loaded from Resources by code, and a completed mark
 * for every season before the last unlocked one.
 */
using System;
using ISO3166;
using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class CountryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TextNumber;
        public TextMeshProUGUI TextCountryName;
        public Image ImageFlag;
        public TextMeshProUGUI TextFlag;
        public Image ImageCompleted;

        public void SetupCountryDisplay(int scrollerPage)
        {
            // The page number is used directly as the season index, matching the order in which
            // the scroll controller builds its pages. The season is cast to SoccerSeason to read
            // its Country code.
            SoccerSeason soccerSeason = (SoccerSeason)SoccerCampaignsManager.Instance.GetSeason(scrollerPage);
            if (TextNumber != null)
                TextNumber.text = (scrollerPage + 1).ToString();

            Sprite countryFlagSprite = null;
            string countryName = null;
            // The ContainsKey check means a code missing from the table leaves the name empty
            // instead of throwing. The flag is loaded from the path Flags/Flag_ followed by the
            // code.
            if (soccerSeason.Country != null)
            {
                countryFlagSprite = Resources.Load<Sprite>("Flags/Flag_" + soccerSeason.Country);

                if (Country.CountryByCode.ContainsKey(soccerSeason.Country))
                {
                    var country = Country.CountryByCode[soccerSeason.Country];
                    countryName = country.Name;
                }
            }

            if (TextCountryName != null)
            {
                TextCountryName.gameObject.SetActive(true);
                TextCountryName.text = countryName ?? string.Empty;
            }

            if (ImageFlag != null)
            {
                if (countryFlagSprite != null)
                {
                    // TextFlag is used without a null check in both branches, so it must be
                    // assigned whenever ImageFlag is.
                    TextFlag.gameObject.SetActive(false);
                    ImageFlag.sprite = countryFlagSprite;
                }
                else
                {
                    // With no flag sprite for the code, a generic flag is shown with the raw code
                    // written on top of it.
                    ImageFlag.sprite = Resources.Load<Sprite>("Flags/Flag_XX"); //placeholder flag
                    TextFlag.gameObject.SetActive(true);
                    TextFlag.text = soccerSeason.Country ?? string.Empty;
                }
            }

            if (ImageCompleted != null)
            {
                // Marked completed when the last unlocked season's index lies past this page. A
                // last unlocked index of 2 marks pages 0 and 1.
                ImageCompleted.gameObject.SetActive(SoccerCampaignsManager.Instance.GetSeasonIndex(SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID()) > scrollerPage);
            }
        }
    }
}
