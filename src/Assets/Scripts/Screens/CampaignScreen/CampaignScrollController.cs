/*
 * Runs the vertically snapping campaign screen. On its first enable it clones one season page per
 * season from a preset, registers those pages with the scroll snap, and adds a trailing dummy page
 * after them. It then caps the reachable pages at the unbroken run of unlocked seasons counted
 * from the first one. The campaigns manager's season-selected and data-change events, and the
 * scroller's page changes, refresh the highlighted current match, the season title and reward, the
 * country banner, the next season's star-requirement panel and the scroll-up hint. Each enable
 * also moves the last-level pointer, and Start jumps to the last played campaign.
 */
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic;
using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using ChangeType = Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class CampaignScrollController : MonoBehaviour
    {
        public Text SelectedCampaignText;
        public UnityEngine.UI.Extensions.VerticalScrollSnap Scroller;
        public RectTransform PagesContainer;
        /// <summary>
        /// Replaced on the first OnEnable with one controller per season, in the manager's season
        /// order, so array index i is scroller page i. It is public because
        /// LastLevelPointerController walks it to find the current match's view.
        /// </summary>
        public SeasonController[] SeasonControllers;
        /// <summary>
        /// Template cloned once for every season. Its SeasonController's UniqueID is overwritten
        /// before each clone, so afterwards the preset itself holds the last season's ID.
        /// </summary>
        public GameObject SeasonPreset;
        /// <summary>
        /// Registered as the final explicit page, after all season pages.
        /// </summary>
        public GameObject LastPageDummy;
        public LastLevelPointerController LastLevelPointer;
        public GameObject ScrollUpHint;

        [Space(10)]
        public MatchRequirementDisplay MatchRequirementDisplay;
        public CountryDisplay CountryDisplay;
        public BriefcaseRewardController SeasonRewardController;

        public int PageHeight = 1280;
        /// <summary>
        /// Reads the scroll snap's own page field. Only UpdateScrollUpHint uses it.
        /// </summary>
        private int _currentPage
        {
            get
            {
                return Scroller._currentPage;
            }
        }

        /// <summary>
        /// Campaign whose page currently shows a selected match, kept so SetMatchSelection can
        /// clear that page before highlighting another. It stays null until a selection succeeds,
        /// and a later empty match ID does not reset it.
        /// </summary>
        private string _currentSelectedCampaignID;
        /// <summary>
        /// Stops re-enabling the screen from cloning the season pages a second time.
        /// </summary>
        private bool _isInitialized = false;

        //-------------------------------------------------------------------------------------------------------------
        #region Monobehaviours
        //-------------------------------------------------------------------------------------------------------------

        private void Awake()
        {
            // Awake runs before OnEnable on the same object, so the scroll snap is initialised
            // before OnEnable fills ExplicitPages and sets MaxPages.
            Scroller.Initialize();
            // The scroller reports page changes to OnScrollerPageChange, which refreshes the
            // title, reward, country, requirement panel and hint for the new page.
            Scroller.OnSelectionPageChangedEvent.AddListener(OnScrollerPageChange);
        }

        private void Start()
        {
            // Runs once, after the first OnEnable has built the season pages and sized the scroll.
            JumpToLastPlayedCampaign();
        }

        private void OnEnable()
        {
            // These subscriptions are added on every enable and removed in OnDisable, so the
            // screen only reacts to manager events while it is active.
            SoccerCampaignsManager.Instance.SignalOnSeasonSelected.AddListener(JumpToCampaign);
            SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignsDataChange;
            if (!_isInitialized)
            {
                // Pages are built in the manager's season order. CountryDisplay and
                // CurrentCampaignDisplay rely on this, because they pass the page number straight
                // to GetSeason as a season index.
                SeasonControllers = new SeasonController[SoccerCampaignsManager.Instance.Seasons.Count];
                for (int i = 0; i < SoccerCampaignsManager.Instance.Seasons.Count; i++)
                {
                    // Writing the ID onto the preset before Instantiate means each clone is
                    // created already carrying its own season's ID.
                    SeasonPreset.GetComponent<SeasonController>().UniqueID = SoccerCampaignsManager.Instance.Seasons[i].UniqueID;
                    SeasonControllers[i] = Instantiate(SeasonPreset, PagesContainer).GetComponent<SeasonController>();
                }

                // One slot more than the number of seasons, for the dummy page. With 3 seasons the
                // scroller gets 4 pages: 0 to 2 for seasons and 3 for the dummy.
                Scroller.ExplicitPages = new GameObject[SeasonControllers.Length + 1];
                for (int i = 0; i < SeasonControllers.Length; i++)
                {
                    Scroller.ExplicitPages[i] = SeasonControllers[i].gameObject;
                }
                Scroller.ExplicitPages[SeasonControllers.Length] = LastPageDummy;

                _isInitialized = true;
            }

            // These run on every enable, not just the first, so the screen reflects unlocks, stars
            // or a current-match change made while it was disabled.
            UpdateScrollerSize();
            UpdateMatchSelection();
            UpdateRequirementDisplay();
            UpdateScrollUpHint();

            // Runs after the pages exist, because the pointer searches SeasonControllers for the
            // current match's view.
            LastLevelPointer.MoveToLastLevelPosition();
        }

        private void OnDisable()
        {
            // Instance may already be null when this object is disabled. In that case
            // unsubscribing is skipped.
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.SignalOnSeasonSelected.RemoveListener(JumpToCampaign);
                SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignsDataChange;
            }
        }
        #endregion

        //-------------------------------------------------------------------------------------------------------------
        #region Init
        //-------------------------------------------------------------------------------------------------------------

        public void JumpToLastPlayedCampaign()
        {
            // Does nothing if no campaign has been played yet, or if the stored ID matches no
            // page.
            string lastPlayedCampID = CampaignGlobalData.LastCampID;
            if (!string.IsNullOrEmpty(lastPlayedCampID))
            {
                int lastPlayedCampPage = GetPageForCampaignID(lastPlayedCampID);
                if (lastPlayedCampPage >= 0)
                {
                    Scroller.GoToScreen(lastPlayedCampPage);
                    Scroller.UpdateLayout();
                }
            }
        }

        public void JumpToCampaign(string campaignID)
        {
            // Handler for the manager's season-selected signal. An unknown ID yields -1 and the
            // jump is skipped.
            int pageNum = GetPageForCampaignID(campaignID);
            if (pageNum >= 0)
            {
                Scroller.GoToScreen(pageNum);
                Scroller.UpdateLayout();
            }
        }

        public void JumpToRelevantCampaign()
        {
            // Prefers a season with a claimable reward and falls back to the last unlocked season.
            // It is called after a reward is claimed, and UpdateScrollUpHint makes the same
            // choice.
            string relevantCampaignID = null;
            relevantCampaignID = SoccerCampaignsManager.Instance.GetSeasonIDWithClaimableReward();
            if (relevantCampaignID == null) relevantCampaignID = SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID();
            if (!string.IsNullOrEmpty(relevantCampaignID))
            {
                JumpToCampaign(relevantCampaignID);
            }
        }

        private SeasonController GetCampaignController(string campaignID)
        {
            // Linear search by ID. It returns null when the array is null or when no season has
            // that ID.
            if (SeasonControllers != null)
            {
                for (int i = 0; i < SeasonControllers.Length; i++)
                {
                    SeasonController controller = SeasonControllers[i];
                    if (controller.UniqueID.Value == campaignID)
                        return controller;
                }
            }
            return null;
        }

        private void UpdateMatchSelection()
        {
            // The manager reports the current campaign and match, and the matching season page is
            // told to highlight that match.
            SoccerCampaignsManager.Instance.GetCurrentMatch(out string campaignID, out string matchID);
            SetMatchSelection(campaignID, matchID);
        }

        private void SetMatchSelection(string campaignID, string matchID)
        {
            // The old highlight is cleared first, so selecting a match in another season moves the
            // highlight instead of leaving two pages marked.
            if (_currentSelectedCampaignID != null)
            {
                SeasonController prevController = GetCampaignController(_currentSelectedCampaignID);
                if (prevController != null)
                {
                    prevController.SelectedMatchID = null;
                }
            }

            // A null or empty match ID only clears the old highlight. A campaign ID with no page
            // also leaves nothing selected.
            if (!string.IsNullOrEmpty(matchID))
            {
                SeasonController controller = GetCampaignController(campaignID);
                if (controller != null)
                {
                    controller.SelectedMatchID = matchID;
                    _currentSelectedCampaignID = campaignID;
                }
            }
        }

        /// <summary>
        /// Array index equals page index because the pages were registered in the same order.
        /// Returns -1 when no season has the ID.
        /// </summary>
        private int GetPageForCampaignID(string campaignID)
        {
            for (int i = 0; i < SeasonControllers.Length; i++)
            {
                SeasonController controller = SeasonControllers[i];
                if (campaignID == controller.UniqueID.Value)
                    return i;
            }

            return -1;
        }

        private void OnScrollerPageChange(int page)
        {
            // Looks up the season on the new page through its controller's ID. The title and
            // reward panel change only if the manager returns that season, while the country,
            // requirement and hint refreshes run either way.
            ASeason seasonSetup = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[page].UniqueID.Value);
            if (seasonSetup != null)
            {
                if (SelectedCampaignText != null)
                {
                    SelectedCampaignText.text = seasonSetup.SeasonName;
                }
                if (SeasonRewardController != null)
                {
                    SeasonRewardController.Season = seasonSetup;
                }
            }

            if (CountryDisplay != null)
                CountryDisplay.SetupCountryDisplay(page);
            UpdateRequirementDisplay();
            UpdateScrollUpHint();
        }

        private void UpdateScrollUpHint()
        {
            // Picks the relevant season the same way as JumpToRelevantCampaign. The hint shows
            // only when that season is among the first three pages and the view is above it. For
            // example, relevant page 2 viewed from page 0 shows the hint; viewed from page 2 it
            // hides it; a relevant page of 3 or more never shows it.
            string relevantCampaignID = null;
            relevantCampaignID = SoccerCampaignsManager.Instance.GetSeasonIDWithClaimableReward();
            if (relevantCampaignID == null) relevantCampaignID = SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID();
            int relevantPage = GetPageForCampaignID(relevantCampaignID);
            if (ScrollUpHint != null)
                ScrollUpHint.SetActive(relevantPage < 3 && _currentPage < relevantPage);
        }

        private void UpdateScrollerSize()
        {
            // Counts unlocked seasons from page 0 and stops at the first locked one, so an
            // unlocked season after a locked gap is not counted. A season the manager cannot find
            // is skipped: it is neither counted nor does it stop the count. For example, unlocked,
            // unlocked, locked, unlocked gives MaxPages 2.
            int scrollHeight = 0;
            for (int i = 0; i < SeasonControllers.Length; i++)
            {
                ASeason seasonSetup = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[i].UniqueID.Value);
                if (seasonSetup == null)
                {
                    Debug.LogWarningFormat("[CampaignScrollController] Unable to get Season \"{0}\" from ACampaignsManager.MainManager", SeasonControllers[i].UniqueID.Value);
                    continue;
                }

                bool isUnlocked = seasonSetup.IsUnlocked;
                if (isUnlocked)
                {
                    scrollHeight++;
                    continue;
                }

                break;
            }

            Scroller.MaxPages = scrollHeight;
        }

        private void UpdateRequirementDisplay()
        {
            // Needs at least two seasons, since it looks for a locked season after the first one.
            if (MatchRequirementDisplay == null || SeasonControllers.Length < 2) return;

            SeasonController unlockedSeason = SeasonControllers[0];
            if (unlockedSeason == null) return;

            // After the loop, lockedCampaign is the first season after page 0 that is locked. If
            // every later season is unlocked it is the last one looked up, and it is null if that
            // final lookup failed.
            ASeason lockedCampaign = null;
            for (int i = 1; i < SeasonControllers.Length; i++)
            {
                lockedCampaign = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[i].UniqueID.Value);
                if (lockedCampaign == null)
                {
                    Debug.LogWarningFormat("[CampaignScrollController] Unable to get CampaignSetup \"{0}\" from CampaignsManager", SeasonControllers[i].UniqueID.Value);
                    continue;
                }

                if (!lockedCampaign.IsUnlocked) break;

                unlockedSeason = SeasonControllers[i];
            }

            // The panel only appears on the last reachable page. With MaxPages 3 it is shown only
            // on page 2.
            if (Scroller.CurrentPage < Scroller.MaxPages - 1)
            {
                MatchRequirementDisplay.gameObject.SetActive(false);
                return;
            }

            // Shows the locked season's first match, and only while that match still has an unmet
            // total-star or season requirement of a kind the display is set to track.
            if (lockedCampaign != null && !lockedCampaign.IsUnlocked && lockedCampaign.GetNumOfMatches() > 0
                && ((MatchRequirementDisplay.UpdateTotalReq && !lockedCampaign.GetSeasonMatch(0).TotalStarRequirement.Unlocked) ||
                    (MatchRequirementDisplay.UpdateCampaignReq && !lockedCampaign.GetSeasonMatch(0).SeasonRequirement.Unlocked)))
            {
                MatchRequirementDisplay.gameObject.SetActive(true);
                MatchRequirementDisplay.SetMatch(lockedCampaign.UniqueID.Value, CampaignMatchIDs.ToString(CampaignMatchIDs.ID.CampMatch1));
            }
            else
            {
                MatchRequirementDisplay.gameObject.SetActive(false);
            }
        }

        private void OnCampaignsDataChange(ChangeType.CampaignGlobalChangeType globalChangeType)
        {
            // Campaign and match unlocks can change the reachable page count and the current
            // match, so both are recomputed. UNDEFINED is handled as every kind of change and also
            // reaches the star branch below.
            if (globalChangeType == ChangeType.CampaignGlobalChangeType.CampaignUnlock
                || globalChangeType == ChangeType.CampaignGlobalChangeType.UNDEFINED)
            {
                UpdateScrollerSize();
                UpdateMatchSelection();
            }
            else if (globalChangeType == ChangeType.CampaignGlobalChangeType.MatchUnlock)
            {
                UpdateScrollerSize();
                UpdateMatchSelection();
            }

            // After a claim, the view jumps to another season with a claimable reward, or else to
            // the last unlocked season.
            if (globalChangeType == ChangeType.CampaignGlobalChangeType.RewardClaimed)
            {
                JumpToRelevantCampaign();
            }

            // Star changes can satisfy the next season's requirement or change which season is
            // relevant, so the panel and the hint are refreshed.
            if (globalChangeType == ChangeType.CampaignGlobalChangeType.SeasonStars
                || globalChangeType == ChangeType.CampaignGlobalChangeType.TotalStars
                || globalChangeType == ChangeType.CampaignGlobalChangeType.UNDEFINED)
            {
                UpdateRequirementDisplay();
                UpdateScrollUpHint();
            }
        }

        /// <summary>
        /// Returns null for a null or unknown campaign ID; otherwise it defers to the season
        /// controller's own lookup by match ID.
        /// </summary>
        private SeasonMatchController GetMatchController(string campaignID, string matchID)
        {
            SeasonController campaignController = null;
            SeasonMatchController matchController = null;
            if (campaignID != null)
            {
                campaignController = GetCampaignController(campaignID);
            }
            if (campaignController != null)
            {
                matchController = campaignController.GetMatchController(matchID);
            }
            return matchController;
        }
        #endregion
    }
}
