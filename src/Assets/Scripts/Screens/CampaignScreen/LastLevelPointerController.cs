/*
 * Places a pointer carrying the selected player's avatar on the current match's view in the
 * campaign scroll, and makes tapping it request that match. It finds the view by walking the
 * scroll controller's season and match controllers for the IDs the campaigns manager reports as
 * current, then moves onto that view and reparents under it. It needs the scroll controller to
 * have built its pages first. It follows the current match again whenever a match unlocks, and
 * card-selection events swap the avatar.
 */
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using ChangeType = Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class LastLevelPointerController : MonoBehaviour
    {
        public CampaignScrollController ScrollController;
        public PlayerAvatarController PlayerAvatarController;

        /// <summary>
        /// View found by the most recent search. It keeps its old value when a later search finds
        /// no match.
        /// </summary>
        private SeasonMatchView _lastLevelView;
        /// <summary>
        /// Found in Awake, which Unity runs before OnEnable, so the click listener can be attached
        /// in OnEnable.
        /// </summary>
        UnityEngine.UI.Button _attachedButton;

        private void OnEnable()
        {
            if (_attachedButton != null)
                _attachedButton.onClick.AddListener(OnButtonClick);
            CardController.SignalOnCardAction.AddListener(UpdateSelectedPlayerAvatar);
            SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignDataChanged;
        }

        private void OnDisable()
        {
            if (_attachedButton != null)
                _attachedButton.onClick.RemoveListener(OnButtonClick);
            CardController.SignalOnCardAction.RemoveListener(UpdateSelectedPlayerAvatar);

            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignDataChanged;
            }

        }

        private void Awake()
        {
            _attachedButton = GetComponentInChildren<UnityEngine.UI.Button>();
        }

        void SetSelectedPlayer()
        {
            CardID cardID = CampaignGlobalData.CurrentLeveledCardID;
            // Skipped when no card is chosen or no avatar controller is assigned. Otherwise the
            // avatar comes from the chosen card's preset definition.
            if (PlayerAvatarController != null && cardID != CardID.None)
            {
                PlayerAvatarController.SetPlayer(Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID).AvatarDefinition);
            }
        }

        void GetLastCampaignLevel()
        {
            // The outer loop stops at the first season whose ID matches, whether or not one of its
            // matches has the current match ID.
            SoccerCampaignsManager.Instance.GetCurrentMatch(out string currentCampaignID, out string currentMatchID);
            if (ScrollController != null)
            {
                for (int i = 0; i < ScrollController.SeasonControllers.Length; i++)
                {
                    if (currentCampaignID == ScrollController.SeasonControllers[i].UniqueID.Value)
                    {
                        for (int j = 0; j < ScrollController.SeasonControllers[i].MatchControllers.Length; j++)
                        {
                            if (currentMatchID == ScrollController.SeasonControllers[i].MatchControllers[j].UniqueID.Value)
                            {
                                _lastLevelView = ScrollController.SeasonControllers[i].MatchControllers[j].View;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                // With no scroll controller there is nothing to point at, so the pointer hides
                // itself.
                gameObject.SetActive(false);
            }
        }

        public void MoveToLastLevelPosition()
        {
            GetLastCampaignLevel();
            if (_lastLevelView == null)
                return;

            // Moved 0.1 world units above the match view and then parented to it. The world
            // position is kept, so the pointer moves with the view as the page scrolls.
            transform.position = _lastLevelView.transform.position.WithY(_lastLevelView.transform.position.y + 0.1f);
            transform.SetParent(_lastLevelView.transform);
        }


        //-------------------------------------------------------------------------------------------------------------
        #region Events

        void OnButtonClick()
        {
            // Plays the click sound, then dispatches match selection for the campaign and match
            // the manager currently reports.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            SoccerCampaignsManager.Instance.GetCurrentMatch(out string campID, out string matchID);
            SoccerCampaignsManager.Instance.SignalOnMatchSelected.Dispatch(campID, matchID);
        }

        void UpdateSelectedPlayerAvatar(CardController selectedCard, CardController.CardAction action)
        {
            // Only selecting a card for a game changes the avatar; other card actions are ignored.
            if (action == CardController.CardAction.SelectForGame)
            {
                SetSelectedPlayer();
            }
        }

        void OnCampaignDataChanged(ChangeType.CampaignGlobalChangeType changeType)
        {
            // Only match unlocks move the pointer. MoveToLastLevelPosition repeats the search
            // itself, so the view check before it only skips the move when nothing was ever found.
            if(changeType == ChangeType.CampaignGlobalChangeType.MatchUnlock)
            {
                GetLastCampaignLevel();
                if (_lastLevelView != null)
                {
                    MoveToLastLevelPosition();
                }
            }
        }

        #endregion
    }
}
