using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    /// <summary>
    /// A season's page: its matches as the campaign holds them, the selected one marked as the
    /// latest. The page follows every change of the campaign while it is shown.
    /// </summary>
    public class SeasonController : MonoBehaviour
    {
        public UniqueID UniqueID = new UniqueID();
        public SeasonMatchController[] MatchControllers = new SeasonMatchController[0];

        private string _selectedMatchID;

        public string SelectedMatchID
        {
            get { return _selectedMatchID; }
            set
            {
                _selectedMatchID = value;
                UpdateMatches();
            }
        }

        private void OnEnable()
        {
            SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignDataChange;
            UpdateMatches();
        }

        private void OnDisable()
        {
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignDataChange;
            }
        }

        /// <summary>
        /// Null when the page has no match with this ID.
        /// </summary>
        public SeasonMatchController GetMatchController(string matchID)
        {
            return Array.Find(MatchControllers, c => c.UniqueID.Value == matchID);
        }

        private void OnCampaignDataChange(CampaignGlobalChangeType changeType)
        {
            UpdateMatches();
        }

        private void UpdateMatches()
        {
            ASeason season = SoccerCampaignsManager.Instance.GetSeason(UniqueID.Value);
            if (season == null)
            {
                return;
            }

            foreach (SeasonMatchController controller in MatchControllers)
            {
                string matchID = controller.UniqueID.Value;
                controller.SetMatch(season.UniqueID.Value, season.GetSeasonMatch(matchID), matchID == _selectedMatchID);
            }
        }
    }
}
