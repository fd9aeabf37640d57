using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// Shows the pitch of the season being played: a campaign season's background comes from the
    /// campaign's backgrounds, a league's from LeagueBackgrounds (one per league, in league order).
    /// </summary>
    public class BackgroundManager : MonoBehaviour
    {
        public Image Background;
        public LevelBackgroundPreset[] LeagueBackgrounds = new LevelBackgroundPreset[0];

        public void InitBG(int seasonIndex, bool isCampaign)
        {
            if (isCampaign)
            {
                SoccerSeason season = (SoccerSeason) SoccerCampaignsManager.Instance.Seasons[seasonIndex];
                Background.sprite = SoccerCampaignsManager.Instance.CampaignBackgrounds[season.Background];
            }
            else
            {
                // Leagues past the last preset keep the last one.
                Background.sprite = LeagueBackgrounds[Mathf.Min(seasonIndex, LeagueBackgrounds.Length - 1)].Background;
            }
        }
    }
}
