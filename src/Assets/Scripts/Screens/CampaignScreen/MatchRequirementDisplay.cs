/*
 * Looks the match up through SoccerCampaignsManager each time SetMatch is called. When
 * GetSeasonMatch returns null it returns early and leaves both texts as they were. Each flag gates
 * one text. Progress joins a requirement's current and required values, so 7 stars of 10 reads
 * 7/10.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Unlockables.Requirements;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    /// <summary>
    /// What a locked match still needs: the campaign's total stars and its season's stars, each as
    /// "owned/required", for the kinds switched on.
    /// </summary>
    public class MatchRequirementDisplay : MonoBehaviour
    {
        public bool UpdateTotalReq = true;
        public bool UpdateCampaignReq = true;
        public TextMeshProUGUI TotalStarsText;
        public TextMeshProUGUI SeasonStarsText;

        public void SetMatch(string seasonID, string matchID)
        {
            ASeasonMatch match = SoccerCampaignsManager.Instance.GetSeasonMatch(seasonID, matchID);
            if (match == null)
            {
                return;
            }

            // With a flag off, that text field is never touched, so it may be left unassigned.
            if (UpdateTotalReq)
            {
                TotalStarsText.text = Progress(match.TotalStarRequirement);
            }
            if (UpdateCampaignReq)
            {
                SeasonStarsText.text = Progress(match.SeasonRequirement);
            }
        }

        private static string Progress(AIntRequirement requirement)
        {
            return requirement.SourceValue + "/" + requirement.RequiredValue;
        }
    }
}
