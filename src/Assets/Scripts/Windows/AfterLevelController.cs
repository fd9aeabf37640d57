/*
 * Runs the results window after a league, tournament or campaign match. It reads the MatchManager
 * passed as context, fills in both players' names and flags, then chooses the title, highlights,
 * reward displays and buttons from the match result and the settings type. A non-tournament league
 * win rolls currency, card and chest rewards and waits for the rewards display to signal its
 * animation is done; other league outcomes call DoAfterAnimation at once, and that method grants
 * currencies and reveals the buttons. Continue runs tutorial logging and the daily quest call, and
 * may open a special offer window instead of leaving. Otherwise ProceedContinue shows an ad and
 * closes the window toward the championship or main screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Graphic.UI;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using I2.Loc;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Results window shown after a multiplayer or campaign match. PrepareToOpenWindow fills the flags and
    /// calls ResetWindow, then SetupWindow. The continue flow ends on the championship screen for
    /// tournaments and on the main screen otherwise.
    /// </summary>
    public class AfterLevelController : AfterLevelBaseController
    {
        /// <summary>
        /// Number of WaitForSecondsWindow steps ContinueCoroutine counts before it continues on its
        /// own; with 9 it yields nine times, and 0 or less continues on its first run.
        /// </summary>
        public int ContinueTime = 9;
        
        [Space(10f)]
        public CardRewardsDisplay RewardsDisplay;
        /// <summary>
        /// Shown in place of RewardsDisplay when a non-tournament league match isn't won, and
        /// hidden for tournaments.
        /// </summary>
        public GameObject DefeaRewardDisplay;
        public AfterLevelBonusDisplay AfterLevelBonusDisplay;
        public MatchTeamSlotsController MatchTeamSlotsController;
        public ToggleGameObject TrainerToggler;
        public GameObject WinnerHighlightLeft;
        public GameObject WinnerHighlightRight;
        public TextMeshProUGUI OpponentNameText;
        /// <summary>
        /// Taken from the current opponent, or from a fresh OpponentData when there is none, each
        /// time the window is prepared.
        /// </summary>
        public string OpponentIDstring;

        /// <summary>
        /// Crowns are shown for ordinary league matches and tokens for tournaments; campaign
        /// matches hide both.
        /// </summary>
        public GameObject CrownsLeft;
        public GameObject CrownsRight;

        public GameObject TokensLeft; 
        public GameObject TokensRight;

        public Image LeftPlayerFlag;
        public TextMeshProUGUI LeftPlayerFlagText;
        public Image RightPlayerFlag;
        public TextMeshProUGUI RightPlayerFlagText;

        public MatchResultsDisplay ScoreResults;

        /// <summary>
        /// Hidden by ResetWindow and revealed by ShowButton once results are shown; a click, or the
        /// end of the countdown, runs OnContinueClicked.
        /// </summary>
        [Header("Buttons")] public Button NextButton;
        public Button ClaimBtn;
        public Image IconCurrency;
        public Button SpecialOfferButton;
        public Button AlbumBtn;
        public Button ShopBtn;
        /// <summary>
        /// Active only after a tournament defeat; it shares OnShopClicked with ShopBtn.
        /// </summary>
        public Button ShopButtonOnTournamentDefeat;
        public TutorialLevelController TutorialLevelController;

        [Header("Window title")] public Localize TitleLocalize;
        public I2ColoredTermSelector VictoryTerm;
        public I2ColoredTermSelector DrawTerm;
        public I2ColoredTermSelector DefeatTerm;

        [Header("Continue CountDown")]
        public Localize ContinueButtonLocalize;
        /// <summary>
        /// Hidden on reset; OnSpecialOfferClicked and StopCountdown both hide it while cancelling
        /// the countdown.
        /// </summary>
        public Localize CountDownLocalize;

        [Header("Continue Localization")]
        public I2TermSelector NextMatchTerm;
        public I2TermSelector NextMatchBtnTerm;
        public I2TermSelector RestartMatchTerm;
        public I2TermSelector RestartMatchBtnTerm;
        /// <summary>
        /// The claimable-reward terms replace the next-match terms whenever
        /// _claimableRewardAtCampaign is non-null.
        /// </summary>
        public I2TermSelector ClaimableRewardTerm;
        public I2TermSelector ClaimableRewardBtnTerm;

        [Header("Particles")] public GameObject Particles;

        private StringBuilder _strBuilder;
        private MatchManager _matchManager;
        private string _nextCampaignID;
        private string _nextMatchID;

        [SerializeField, DisableInInspector]
        private List<CurrencyAmount> _currencyRewards;
        private List<CardAmount> _cardRewards;
        private string _claimableRewardAtCampaign;
        private MultiplayerLevelSettings _lvlSettings;
        private MultiplayerArena _MPMatch;

        /// <summary>
        /// Handle of the running countdown, so StopContinueCoroutine can cancel it; cleared when it
        /// finishes or is stopped, so a later stop doesn't target a finished coroutine.
        /// </summary>
        private Coroutine _currentCoroutine;
        /// <summary>
        /// Set only on a league victory, from comparing the current match with the one GetNextMatch
        /// returns.
        /// </summary>
        private bool _nextMatchAvailable;
        /// <summary>
        /// Cleared by ResetWindow on every preparation and checked in OnWindowClosed.
        /// </summary>
        private bool _openBeforeLevel;

        protected override void Awake()
        {
            base.Awake();

            _strBuilder = new StringBuilder(6);
        }

        /// <summary>
        /// Listeners added here are removed in OnDisable, so each enable registers one handler per
        /// button and a re-enabled window doesn't fire twice per click.
        /// </summary>
        private void OnEnable()
        {
            if (NextButton != null)
            {
                NextButton.onClick.AddListener(OnContinueClicked);
            }
            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.AddListener(OnSpecialOfferClicked);
            }
            if (AlbumBtn != null)
            {
                AlbumBtn.onClick.AddListener(OnPlayersClicked);
            }
            if (ShopBtn != null)
            {
                ShopBtn.onClick.AddListener(OnShopClicked);
            }
            if (ShopButtonOnTournamentDefeat)
            {
                ShopButtonOnTournamentDefeat.onClick.AddListener(OnShopClicked);
            }
        }        

        private void OnDisable()
        {
            if (NextButton != null)
            {
                NextButton.onClick.RemoveListener(OnContinueClicked);
            }
            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferClicked);
            }
            if (AlbumBtn != null)
            {
                AlbumBtn.onClick.RemoveListener(OnPlayersClicked);
            }
            if (ShopBtn != null)
            {
                ShopBtn.onClick.RemoveListener(OnShopClicked);
            }
            if (ShopButtonOnTournamentDefeat)
            {
                ShopButtonOnTournamentDefeat.onClick.RemoveListener(OnShopClicked);
            }
        }        

        /// <summary>
        /// Every event is marked as consumed, even ones this window ignores; only the special-offer
        /// event acts. Its param must be a string screen name, or the cast throws. A name that maps
        /// to a screen closes this window and goes there, and one that maps to ScreenID.Undefined
        /// continues as if from the results.
        /// </summary>
        public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = true;

            if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {
                string screenName = (string) param;
                ScreenID returnScreen = ScreenUtils.ScreenIDToEnum(screenName);

                //Were we sent here by screen or offer?
                if (returnScreen != ScreenID.Undefined)
                {
                    //Going to screen we came from = close window AND previous screen
                    CloseWindow(null, () =>
                    {
                        ScreenMgr.ChangeScreen(returnScreen.ToStringID());
                    });
                }
                else
                {
                    //Continue, we came to end match
                    ProceedContinue();
                }
            }
        }

        /// <summary>
        /// Final step of showing results: grants the reward currencies on non-tournament wins, then
        /// starts the button reveal for the outcome. It is reached from OnRewardsAnimationComplete
        /// on non-tournament league wins, straight from SetupWindow on tournament wins and on every
        /// league draw or defeat, and from AfterLosingDelay.
        /// </summary>
        public void DoAfterAnimation()
        {
            if (_result == MatchManager.Result.Victory)
            {
                if (!_matchManager.IsTournament)
                {                  
                    // Amounts already include the coin multiplier from UpdateObjectives, because
                    // those entries were changed in place.
                    Currency.Instance.AddCurrencies(_currencyRewards);
                }
                StartCoroutine(ShowButtonsAfterVictory());
            }
            else
            {              
                StartCoroutine(ShowButtonsAfterLosing());
            }
        }       

        protected internal override void PrepareToOpenWindow(object context)
        {          
            // A context that isn't a MatchManager gives null; that is logged below, and
            // SetupWindow then throws when it reads BattleResult.
            _matchManager = context as MatchManager;
            // A campaign match has no league opponent, and none is known before a run's first
            // league match.
            OpponentData opponent = MultiplayerData.CurrentOpponent ?? new OpponentData();
            OpponentIDstring = opponent.PlayfabID;
            if (_matchManager != null && OpponentNameText != null)
            {
                OpponentNameText.text = opponent.Name;
            }
            else
            {
                if (_matchManager == null)
                    Debug.LogError("Match manager is not in context");
                if (OpponentNameText == null)
                    Debug.LogError("OpponentNameText is not assigned");
                if (OpponentIDstring == null)
                    Debug.LogError("OpponentIDText is not assigned");
            }
            
            // Flags load from Resources by country code, so country "FR" loads "Flags/Flag_FR".
            // With no sprite the code is shown as text, and the image keeps whatever sprite it had
            // before.
            Sprite enemyFlag = Resources.Load<Sprite>("Flags/Flag_" + opponent.Country);
            Sprite playerFlag = Resources.Load<Sprite>("Flags/Flag_" + MultiplayerData.PlayerCountry);
            if (enemyFlag != null)
            {
                RightPlayerFlag.sprite = enemyFlag;
            }
            else
            {
                RightPlayerFlagText.text = opponent.Country;
            }
            RightPlayerFlagText.gameObject.SetActive(enemyFlag == null);
            if (playerFlag != null)
            {
                LeftPlayerFlag.sprite = playerFlag;
            }
            else
            {
                LeftPlayerFlagText.text = MultiplayerData.PlayerCountry;
            }
            LeftPlayerFlagText.gameObject.SetActive(playerFlag == null);

            ResetWindow();
            SetupWindow();
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            // The listener removes itself in OnRewardsAnimationComplete, so a later signal from
            // the display doesn't run DoAfterAnimation again.
            RewardsDisplay.OnAnimationDoneSignal.AddListener(OnRewardsAnimationComplete);
            RewardsDisplay.ChestInteractable = true;
			FirebaseManager.LogNewScreen(WindowID.AfterLevelWindow.ToString(), FirebaseManager.PuppetScreenClass.Gameplay);
        }
        
        /// <summary>
        /// Clears the next-match IDs and hides the continue, countdown and offer buttons, so the
        /// reveal coroutines start from a hidden state. RewardsDisplay is switched back on here,
        /// and SetupWindow hides it again where it doesn't apply.
        /// </summary>
        private void ResetWindow()
        {
            _nextCampaignID = null;
            _nextMatchID = null;
            _openBeforeLevel = false;

            if (RewardsDisplay != null)
            {
                RewardsDisplay.gameObject.SetActive(true);
            }
            if (NextButton != null)
            {
                NextButton.gameObject.SetActive(false);
            }
            if (CountDownLocalize != null)
            {
                CountDownLocalize.gameObject.SetActive(false);
            }
            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.gameObject.SetActive(false);
            }
        }

        private void SetupWindow()
        {
            _result = _matchManager.BattleResult;
            // The left highlight shows for a win and the right one for a defeat; a draw shows
            // neither.
            WinnerHighlightLeft.SetActive(_result == MatchManager.Result.Victory);
            WinnerHighlightRight.SetActive(_result == MatchManager.Result.Defeat);

            //SettingCards cached for continue button later
            if (_matchManager.Settings is MultiplayerLevelSettings)
            {
                _lvlSettings = _matchManager.Settings as MultiplayerLevelSettings;
                var season = MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);
                // The arena comes from the league for the season ID, looked up by the match ID of
                // the cached settings.
                _MPMatch = season.GetMultiplayerLeagueArena(_lvlSettings.MatchID);

                //do not update objectives on tournament
                if (!_matchManager.IsTournament)
                {
                    // Chooses between the reward and defeat displays and, on a win, rolls rewards
                    // and a chest, so it must run before DoAfterAnimation grants _currencyRewards.
                    UpdateObjectives(_result);
                }

                if (CrownsLeft) CrownsLeft.SetActive(!_matchManager.IsTournament);
                if (CrownsRight) CrownsRight.SetActive(!_matchManager.IsTournament);
                if (TokensLeft) TokensLeft.SetActive(_matchManager.IsTournament);
                if (TokensRight) TokensRight.SetActive(_matchManager.IsTournament);
                // Only a tournament defeat shows the extra shop button.
                if (ShopButtonOnTournamentDefeat) ShopButtonOnTournamentDefeat.gameObject.SetActive(_matchManager.IsTournament && _result == MatchManager.Result.Defeat);

                if (_matchManager.IsTournament)
                {
                    RewardsDisplay.gameObject.SetActive(false);
                    DefeaRewardDisplay.gameObject.SetActive(false);
                }

                if (_result == MatchManager.Result.Victory)
                {
                    if (TrainerToggler != null)
                    {
                        TrainerToggler.State = true;
                    }
                    SoccerCampaignsManager.Instance.RefreshLatestMatchProperties();

                    //NextMatch
                    SoccerCampaignsManager.Instance.GetNextMatch
                    (_lvlSettings.SeasonID, _lvlSettings.MatchID, out _nextCampaignID, out _nextMatchID);

                    // Current S1/M3 with next S1/M4 gives true; if GetNextMatch hands back the
                    // same season and match, it gives false.
                    _nextMatchAvailable = (_lvlSettings.SeasonID != _nextCampaignID || _lvlSettings.MatchID != _nextMatchID);
                    
                    SoccerCampaignsManager.Instance.SaveIfNeeded();

                    //Particles
                    if (Particles != null)
                    {
                        Particles.SetActive(true);
                    }

                    //Localized texts
                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = VictoryTerm.Term;
                    }
                    if (ContinueButtonLocalize != null)
                    {
                        // Both continue texts choose the claimable-reward terms when
                        // _claimableRewardAtCampaign is set, and the next-match terms otherwise.
                        ContinueButtonLocalize.Term = _claimableRewardAtCampaign != null
                                ? ClaimableRewardBtnTerm.Term
                                : NextMatchBtnTerm.Term;
                    }
                    if (CountDownLocalize != null)
                    {
                        CountDownLocalize.Term = _claimableRewardAtCampaign != null
                                ? ClaimableRewardTerm.Term
                                : NextMatchTerm.Term;
                    }

                    // Tournament wins have no rewards animation to wait for, so the buttons are
                    // revealed now; other league wins wait for RewardsDisplay's signal.
                    if (_matchManager.IsTournament)
                    {
                        DoAfterAnimation();
                    }
                }
                else
                {
                    if (TrainerToggler != null)
                    {
                        TrainerToggler.State = false;
                    }

                    //No Particles
                    if (Particles != null)
                    {
                        Particles.SetActive(false);
                    }
                    //Localized texts
                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = (_result == MatchManager.Result.Draw ? DrawTerm : DefeatTerm).Term;
                    }
                    if (ContinueButtonLocalize != null)
                    {
                        ContinueButtonLocalize.Term = _claimableRewardAtCampaign != null
                            ? ClaimableRewardBtnTerm.Term
                            : NextMatchBtnTerm.Term;
                    }                    

                    //no continue countdown, immediately show continue button
                    DoAfterAnimation();
                }                
                // Stats are saved and achievements checked for every league outcome, after the
                // reward and chest changes above.
                GlobalData.StatsDS.Save();
                AchievementsMgr.DoOnLevelEndAchievementsCheck();
            }
            else if (_matchManager.Settings is CampaignLevelSettings)
            {
                // A campaign match brings no league rewards, crowns or tokens; a win leads on to the
                // campaign's next match, whose season Continue gives the main screen.
                var campaignSettings = (CampaignLevelSettings) _matchManager.Settings;
                if (OpponentNameText != null) OpponentNameText.text = campaignSettings.OpponentName;
                RewardsDisplay.gameObject.SetActive(false);
                if (CrownsLeft) CrownsLeft.SetActive(false);
                if (CrownsRight) CrownsRight.SetActive(false);
                if (TokensLeft) TokensLeft.SetActive(false);
                if (TokensRight) TokensRight.SetActive(false);
                if (_result == MatchManager.Result.Victory)
                {
                    // Only a win sets the next IDs; otherwise they stay null from ResetWindow, and
                    // Continue passes null to the main screen.
                    SoccerCampaignsManager.Instance.GetNextMatch(campaignSettings.SeasonID, campaignSettings.MatchID, out _nextCampaignID, out _nextMatchID);
                }
                // Victory picks VictoryTerm, a draw picks DrawTerm, and any other result picks
                // DefeatTerm; TitleLocalize must be assigned on this path.
                TitleLocalize.Term = (_result == MatchManager.Result.Victory ? VictoryTerm : _result == MatchManager.Result.Draw ? DrawTerm : DefeatTerm).Term;
                // Campaign matches skip DoAfterAnimation, so no currency grant, offer button or
                // rate prompt follows; only the Next button is revealed.
                StartCoroutine(ShowButton(NextButton));
            }
        }

        private void OnPlayersClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow(null, () =>
            {
                ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            });
        }

        /// <summary>
        /// Starts closing toward the album screen, then opens the shop on its Offers tab; the shop
        /// call runs right after CloseWindow is called, not in its callback.
        /// </summary>
        private void OnShopClicked()
        {
            CloseWindow(null, () =>
            {
                ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            });
            WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
        }

        /// <summary>
        /// Called only for non-tournament league matches. A win rolls the season's match reward
        /// into fresh currency and card lists, picks a chest and hands them to RewardsDisplay; any
        /// other result shows DefeaRewardDisplay instead.
        /// </summary>
        private void UpdateObjectives(MatchManager.Result result)
        {
            if (result == MatchManager.Result.Victory)
            {
                if (DefeaRewardDisplay != null) DefeaRewardDisplay.SetActive(false);
                if (RewardsDisplay != null)
                {
                    _cardRewards = new List<CardAmount>();
                    _currencyRewards = new List<CurrencyAmount>();
                    MultiplayerLeague season = MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);
                    season.MatchReward.ConditionalReward.GenerateRewards(ref _currencyRewards, ref _cardRewards, true);

                    //generate reward chest
                    Truhla freeTimedSlot = null;
                    Chest rewardChest = null;
                    var freeChestSlot = ChestSlotID.Undefined;
                    ChestProbability newChest = null;

                    // The first and second multiplayer wins give the tutorial chest with the Worst
                    // secondary ID; later wins roll the season's random chest definition, so
                    // MatchesWonMultiplayer 3 goes to PickChest.
                    if (GlobalData.StatsData.MatchesWonMultiplayer == 1 || GlobalData.StatsData.MatchesWonMultiplayer == 2)
                    {
                        newChest = new ChestProbability
                        {
                            ChestID = ChestID.Tutorial,
                            ChestSecondaryID = ChestSecondaryID.Worst
                        };
                    }
                    else
                    {
                        newChest = season.RandomChestDefinition.PickChest();
                    }

                    // A null pick or ChestID.Undefined gives no chest. A picked chest is added to
                    // the player only when a free chest slot exists, and the display is told
                    // whether one did.
                    if (newChest != null)
                    {
                        if (newChest.ChestID != ChestID.Undefined)
                        {
                            rewardChest = SoccerCurrency.SoccerInstance.GetChest(newChest.ChestID, newChest.ChestSecondaryID);

                            freeTimedSlot = GlobalData.TruhlyData.GetFreeSlot();

                            freeChestSlot = GlobalData.TruhlyData.GetFreeChestSlot();

                            if (freeChestSlot != ChestSlotID.Undefined)
                            {
                                PlayfabManager.Instance.AddChestToPlayer(freeChestSlot, newChest.ChestID, false);
                            }
                        }
                    }
                    
                    RewardsDisplay.ClearRewards();
                    // Rewards are displayed and cards unlocked only when at least one currency
                    // reward was generated; with an empty currency list the cards are neither
                    // shown nor unlocked.
                    if (_currencyRewards.Count > 0)
                    {
                        List<CurrencyAmount> coinRewards = _currencyRewards.FindAll(r => r.ID == CurrencyID.Coins);
                        foreach (CurrencyAmount currA in coinRewards)
                        {
                            // Only coins, and only with a multiplier above 1: 50 coins with
                            // multiplier 2 become 100, while a multiplier of 1 or 0 leaves 50.
                            if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                            {
                                currA.Value *= GlobalData.ApplicationData.CoinsMultiplier;
                            }
                        }
                        RewardsDisplay.SetRewards(_currencyRewards, _cardRewards, rewardChest, freeChestSlot != ChestSlotID.Undefined);
                        CardUtils.UnlockAndAddCards(_cardRewards);
                    }                 
                }
            }
            else
            {
                if (DefeaRewardDisplay != null) DefeaRewardDisplay.SetActive(true);
                if (RewardsDisplay != null) RewardsDisplay.gameObject.SetActive(false);
            }
        }

        private void UpdateHistory()
        {
            var scoreL = ScoreResults.CrownsDiffLeft.text.Split(new[] { ":", "+" }, System.StringSplitOptions.RemoveEmptyEntries);
            var scoreR = ScoreResults.CrownsDiffRight.text.Split(new[] { ":", "+" }, System.StringSplitOptions.RemoveEmptyEntries);

        }        

        private void OnRewardsAnimationComplete()
        {
            // Removing the listener first means a repeated signal in the same opening grants
            // nothing twice.
            RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
            DoAfterAnimation();
        }

        private void StartContinueCoroutine()
        {
            _currentCoroutine = StartCoroutine(ContinueCoroutine());
        }       

        private void StopContinueCoroutine()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }
        }

        /// <summary>
        /// Counts ContinueTime down one WaitForSecondsWindow per step. It clears its handle before
        /// calling OnContinueClicked, whose StopContinueCoroutine would otherwise try to stop this
        /// coroutine while it is running.
        /// </summary>
        private IEnumerator ContinueCoroutine()
        {
            int remainingTime = ContinueTime;

            while (remainingTime > 0)
            {
                remainingTime--;
                yield return new WaitForSecondsWindow(this);
            }
            _currentCoroutine = null;
            OnContinueClicked();
        }

        private IEnumerator ShowButtonsAfterVictory()
        {
            // The tutorial starts only on the first multiplayer win, and only when a tutorial
            // controller is assigned.
            if (GlobalData.StatsData.MatchesWonMultiplayer == 1 && TutorialLevelController != null)
            {
                TutorialLevelController.InitializeTutorial(this);
            }

            // Buttons appear one after another: the special offer button waits for the Next
            // button's animation and shows only while the offer reward timer runs.
            yield return StartCoroutine(ShowButton(NextButton));
            if (OfferManager.Instance.RewardTimerRunning)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }

            bool rateAppShown = false;
            if (_matchManager.BattleResult == MatchManager.Result.Victory)
            {                
                // The rate prompt is considered only after a victory.
                rateAppShown = RateAppUtils.OpenWindowIfAppropriate();
            }

            // If rate is showing the proceed needs to be delayed but cached
            if (rateAppShown)
                yield break;
        }

        /// <summary>
        /// Waits in unscaled time, so a zero timeScale doesn't hold it, then runs DoAfterAnimation.
        /// </summary>
        private IEnumerator AfterLosingDelay(float length)
        {
            yield return new WaitForSecondsRealtime(length);
            DoAfterAnimation();
        }

        private IEnumerator ShowButtonsAfterLosing()
        {
            yield return StartCoroutine(ShowButton(NextButton));
            if (OfferManager.Instance.RewardTimerRunning)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }
        }

        /// <summary>
        /// Activates the button and, when it has an Animator, waits in real time for the length of
        /// the current state on layer 0, so callers yielding on it resume after the intro
        /// animation. A null button returns at once.
        /// </summary>
        private IEnumerator ShowButton(Button btn)
        {
            if (btn != null)
            {
                btn.gameObject.SetActive(true);
                if (btn.GetComponent<Animator>() != null)
                {
                    yield return new WaitForSecondsRealtime(btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
                }
            }
        }

        private void OnContinueClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (_matchManager.BattleResult == MatchManager.Result.Victory)
            {
                // The daily quest call happens only on a win, before any offer or screen change.
                PlayfabManager.Instance.AfterMatchDailyQuest(); // Call AfterMatch Daily Quest
            }
            
            // At 3 or fewer wins, exactly 2 logs the match-2 continue step, and 0, 1 or 3 log the
            // match-3 continue step.
            if (GlobalData.StatsData.MatchesWonMultiplayer <= 3)
            {
                if (GlobalData.StatsData.MatchesWonMultiplayer == 2)
                {
                    FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._2_3_match2Continue);
                }
                else
                {
                    FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._5_3_match3Continue);
                }
            }
            // Cancels the countdown so it can't fire continue again after a manual click.
            StopContinueCoroutine();

            // With no offer timer running, a new offer opens the special offer window and this
            // window stays open; OnGameEvent handles what follows. With no offer, or with the
            // timer running, the flow continues.
            if (!OfferManager.Instance.RewardTimerRunning)
            {
                RewardPack newOffer = OfferManager.Instance.GetNewActualOffer();
                //When offers are available but timer is not running, show offer
                if (newOffer != null)
                {
                    Singleton<WindowManager>.Instance.OpenWindow(WindowID.SpecialOfferWindow, GetOpenedWindowDetail(), newOffer);
                }
                else
                {
                    //Continue, we came to end match
                    ProceedContinue();
                }
            }
            else
            {
                //Loaded from level, now proceed reward screen
                ProceedContinue();
            }
        }

        /// <summary>
        /// Callback taking the closed window's detail and a result object; both are ignored and the
        /// flow continues.
        /// </summary>
        private void OnCloseWheel(WindowDetail returned, object obj)
        {
            ProceedContinue();
        }

        /// <summary>
        /// This handler only cancels the countdown and hides its text.
        /// </summary>
        private void OnSpecialOfferClicked()
        {
            CountDownLocalize.gameObject.SetActive(false);
            StopContinueCoroutine();
        }

        /// <summary>
        /// Shows an ad, then closes the window and changes screen in the close callback: the
        /// championship for tournaments, otherwise the main screen with _nextCampaignID, which is
        /// null unless a win found a next match.
        /// </summary>
        private void ProceedContinue()
        {
            ShowAd();
            //Proceed to next screen
            MultiplayerLevelSettings lvlSettings = null;
            if (_matchManager.Settings is MultiplayerLevelSettings)
            {
                lvlSettings = _matchManager.Settings as MultiplayerLevelSettings;
            }
            //back to championship
            if (_matchManager.IsTournament)
            {
                //Go back to championship
                CloseWindow(null, () =>
                {
                    ScreenMgr.ChangeScreen(ScreenIDs.CHAMPIONSHIP_SCREEN);
                });
            }
            else
            {                
                CloseWindow(null, () =>
                {
                    ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN, _nextCampaignID);
                });
            }
        }        

        /// <summary>
        /// After the base close handling, reopens the pre-level window with the cached league
        /// settings when _openBeforeLevel is set.
        /// </summary>
        protected internal override void OnWindowClosed()
        {
            base.OnWindowClosed();

            // Open hint
            if (_openBeforeLevel)
            {
				WindowMgr.OpenWindow(WindowID.PreLevelWindow, null, _lvlSettings);
            }
        }

        /// <summary>
        /// Public stop for the countdown that hides its text and cancels the coroutine; unlike
        /// ResetWindow, it needs CountDownLocalize to be assigned.
        /// </summary>
        public void StopCountdown()
        {
            CountDownLocalize.gameObject.SetActive(false);
            StopContinueCoroutine();            
        }
    }
}
