using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    /// <summary>
    /// One match of a season page: shows the match's state, and a tap on an unlocked match asks to
    /// play it.
    /// </summary>
    public class SeasonMatchController : MonoBehaviour
    {
        public UniqueID UniqueID = new UniqueID();
        public SeasonMatchView View;

        private string _seasonID;

        private void Awake()
        {
            View.OnClickEvent = OnViewClicked;
        }

        /// <summary>
        /// A season without this match hides it.
        /// </summary>
        public void SetMatch(string seasonID, ASeasonMatch match, bool latest)
        {
            _seasonID = seasonID;
            gameObject.SetActive(match != null);
            if (match == null)
            {
                return;
            }

            View.SetLevelNumber(match.LevelNumber);
            View.SetStars(match.GetNumberOfUnlockedStars());
            View.SetLockedState(match.IsLocked);
            View.SetLatestState(latest);
            View.SetButtonEnabled(!match.IsLocked);
        }

        private void OnViewClicked()
        {
            SoccerCampaignsManager.Instance.SignalOnMatchSelected.Dispatch(_seasonID, UniqueID.Value);
        }
    }
}
