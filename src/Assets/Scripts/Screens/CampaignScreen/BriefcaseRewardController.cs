using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
    /// <summary>
    /// The season's reward briefcase: the season's stars against the stars its next completion
    /// reward needs, and the claim button while that reward can be claimed. A claim asks the
    /// server for the chest; its answer counts the reward as claimed.
    /// </summary>
    public class BriefcaseRewardController : MonoBehaviour
    {
        public TextMeshProUGUI StarsText;
        public Button ClaimButton;

        private SoccerSeason _season;

        public ASeason Season
        {
            set
            {
                _season = value as SoccerSeason;
                UpdateDisplay();
            }
        }

        private void OnEnable()
        {
            ClaimButton.onClick.AddListener(OnClaimClicked);
            SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignDataChange;
            UpdateDisplay();
        }

        private void OnDisable()
        {
            ClaimButton.onClick.RemoveListener(OnClaimClicked);
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignDataChange;
            }
        }

        private void OnCampaignDataChange(CampaignGlobalChangeType changeType)
        {
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            ClaimButton.interactable = _season != null && _season.HasClaimableReward();
            if (_season != null)
            {
                int required = SoccerCampaignsManager.Instance.GetRewardStarReq(_season.LastRewardClaimed);
                StarsText.text = _season.GetNumOfUnlockedStars() + "/" + required;
            }
        }

        /// <summary>
        /// The button waits for the server's answer, so one tap claims one reward.
        /// </summary>
        private void OnClaimClicked()
        {
            ClaimButton.interactable = false;
            PlayfabManager.Instance.ClaimCampaignChest(_season.UniqueID.Value);
        }
    }
}
