/*
 * Runs one match between two LevelTeamControllers, from setup to the after-level window.
 * ApplySettings fills the HUD, background and both teams from campaign or multiplayer settings,
 * and StartGame then opens play and activates the opponent's AI. Each turn begins only when both
 * teams are ready and NextTurnReady is called; the Turn coroutine then resolves up to four card
 * slots in initiative order, recentres the ball and either queues AI moves or re-enables the
 * next-turn button. TeamEliminated and Surrender lead to EndGame, which either offers a revive or,
 * after a delay, reports the result, updates stats and skulls and opens the after-level window.
 * The _runningGame flag and the _turnCoroutine handle are the shared state that stops turns or
 * endings from running twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.View.Window;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.HUD;
using Assets.Scripts.Localization;
using Assets.Scripts.Localization.MatchBonusLocalization;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.SoccerMatchManager
{
    public class MatchManager : MonoBehaviour
    {
        private enum ControlType
        {
            Autoplay,
            Controls
        }

        /// <summary>
        /// Only Victory and Defeat are ever assigned; Draw is just the starting value
        /// of BattleResult.
        /// </summary>
        public enum Result
        {
            Victory = 0,
            Draw = 1,
            Defeat = 2
        }

        /// <summary>
        /// The local player's team: the next-turn button sets its ReadyForNextTurn, and the match
        /// counts as won only when player2 is the team eliminated.
        /// </summary>
        public LevelTeamController player1;
        /// <summary>
        /// The opponent's team: StartGame activates its AI, and its AITurn is called after every
        /// completed turn and after a revive.
        /// </summary>
        public LevelTeamController player2;
        public BallController Ball;
        public WinnerTableActivator WinnerTable;
        /// <summary>
        /// ApplySettings overwrites this: it is set true for CampaignLevelSettings and false for
        /// MultiplayerLevelSettings. Only campaign defeats that are not surrenders get a revive
        /// offer.
        /// </summary>
        public bool IsCampaing;

        [HideInInspector]
        public LevelBackgroundPreset LevelBackgroundPreset;

        public FireworksInstantiator Fireworks;
        /// <summary>
        /// Resources path that RunLevelTutorial instantiates; it must be a GameObject prefab that
        /// carries a TutorialLevelController.
        /// </summary>
        public string TutorialPrefabLocation;
        public ConfirmationWndSetup TutorialEndConfirmation;
        private TutorialLevelController _tutorialLevelController;

        public ToggleButton AIToggleButton;

        public ToggleButton SpeedToggleButton;
        public Button PauseButton;
        public Button NextTurn;
        public GameObject NextTurnBlinking;
        public TMPro.TextMeshProUGUI NextTurnText;

        public BackgroundManager Background;

        public LevelSettings Settings;

        /// <summary>
        /// True makes the next-turn button interactable and false greys it out, through
        /// SetNextTurnButtonInteractable while this component is enabled.
        /// </summary>
        private Signal<bool> _onShowTurnControl = new Signal<bool>();
        private Signal _onStartBattle = new Signal();
        /// <summary>
        /// Carries whether the player won; ProceedEndGame dispatches it before any other
        /// end-of-match step.
        /// </summary>
        private Signal<bool> _onEndBattle = new Signal<bool>();
        private Signal _onTurnStart = new Signal();

        public Result BattleResult = Result.Draw;

        public Signal<bool> OnShowTurnControl
        {
            get { return _onShowTurnControl; }
        }

        public Signal OnStartBattle
        {
            get { return _onStartBattle; }
        }

        public Signal<bool> OnEndBattle
        {
            get { return _onEndBattle; }
        }

        public Signal OnTurnStart
        {
            get { return _onTurnStart; }
        }

        /// <summary>
        /// Only the multiplayer branch of ApplySettings sets this, and a tutorial always forces it
        /// false; it is passed to PlayFab with player-versus-player results.
        /// </summary>
        public bool IsTournament { get; private set; }

        /// <summary>
        /// ApplySettings replaces this with a fresh instance. After an accepted revive, the
        /// window's returned info replaces it, so the next revive offer in the same match receives
        /// that updated state.
        /// </summary>
        public ReviveOfferWindowController.ReviveOfferInfo reviveInfo;

        /// <summary>
        /// Non-null while Turn runs. NextTurnStart checks it so that two turns never overlap, and
        /// EndGame stops it.
        /// </summary>
        private Coroutine _turnCoroutine;

        [Header("HUD")] public GameObject OpponentTeamTitle;

        public GameObject PlayerTeamTitle;
        public GameObject FlagPlayer;
        public Image FlagPlayerImage;
        public TMPro.TextMeshProUGUI FlagPlayerText;
        public FlagDisplayOpponent FlagOpponent;
        public Image FlagOpponentImage;
        public TMPro.TextMeshProUGUI FlagOpponentText;
        public NameDisplayOpponent OpponentNameDisplay;

        public GameObject CrownsPlayer;
        public GameObject CrownsOpponent;

        public GameObject ProfileLevelPlayer;
        public GameObject ProfileLevelOpponent;

        /// <summary>
        /// True from StartGame, or from an accepted revive, until EndGame. It gates NextTurnReady,
        /// makes EndGame act only once, and keeps Turn from queuing AI moves after the match is
        /// over.
        /// </summary>
        private bool _runningGame;

        public bool RunningGame
        {
            get { return _runningGame; }
        }

        public void RunLevelTutorial()
        {
            // The tutorial controller is created and initialised with this manager before
            // StartGame opens the match.
            _tutorialLevelController =
                (Instantiate(Resources.Load(TutorialPrefabLocation)) as GameObject).GetComponent
                    <TutorialLevelController>();
            _tutorialLevelController.InitializeTutorial(this);
            StartGame();
        }

        /// <summary>
        /// Configures the HUD and background for the settings type, resets the ball, initialises
        /// both teams and then dispatches OnStartBattle. Settings of any other type skip the HUD
        /// and background step but still initialise the teams.
        /// </summary>
        public void ApplySettings(LevelSettings settings)
        {
            Settings = settings;
            reviveInfo = new ReviveOfferWindowController.ReviveOfferInfo();

            if (Settings is MultiplayerLevelSettings)
            {
                MultiplayerLevelSettings multiplayerSettings = (MultiplayerLevelSettings) Settings;
                // Tutorial matches never count as tournaments, even when the settings say so.
                IsTournament = !settings.IsTutorial && multiplayerSettings.IsTournament;

                if (OpponentNameDisplay != null)
                {
                    OpponentNameDisplay.SetName(PlayfabManager.Instance.OpponentName);
                }

                if (CrownsPlayer)
                {
                    CrownsPlayer.SetActive(true);
                }

                if (CrownsOpponent)
                {
                    CrownsOpponent.SetActive(true);
                }

                if (FlagOpponent) FlagOpponent.InitializeFromLevelSettings(multiplayerSettings);

                if (Background)
                {
                    // The background season is the league earned by crowns, capped at the season
                    // after the last boss beaten. Example: crowns give league 4 and LastKilledBoss
                    // is 1, so nextBossSeason is 2 and the index becomes 2, clamped to the range
                    // of Seasons.
                    int seasonIndex = MultiplayerLeaguesManager.Instance.GetLeagueIndexByCrowns(PlayfabManager.Instance.Crowns);
                    int nextBossSeason = PlayfabManager.Instance.Player.LastKilledBoss + 1;
                    if (nextBossSeason < seasonIndex)
                    {
                        seasonIndex = Mathf.Clamp(nextBossSeason, 0, MultiplayerLeaguesManager.Instance.Seasons.Count - 1);
                    }

                    Background.InitBG(seasonIndex, false);
                }

                IsCampaing = false;
            }
            else if (Settings is CampaignLevelSettings)
            {
                CampaignLevelSettings campaignSettings = (CampaignLevelSettings) Settings;

                if (OpponentNameDisplay != null)
                {
                    OpponentNameDisplay.SetName(campaignSettings.OpponentName);
                }

                if (CrownsPlayer)
                {
                    CrownsPlayer.SetActive(false);
                }

                if (CrownsOpponent)
                {
                    CrownsOpponent.SetActive(false);
                }


                if (FlagOpponent) FlagOpponent.InitializeFromLevelSettings(campaignSettings);

                if (Background)
                {
                    Background.InitBG(SoccerCampaignsManager.Instance.GetSeasonIndex(campaignSettings.SeasonID), true);
                }

                IsCampaing = true;
            }


            // The ball is put back at the origin before the teams are set up.
            Ball.transform.position = Vector3.zero;

            player1.InitializeTeam(settings.PlayerTeam, this);
            player2.InitializeTeam(settings.OpponentTeam, this);

            if (WinnerTable)
            {
                WinnerTable.gameObject.SetActive(false);
            }

            // This is dispatched last, so listeners see both teams already initialised.
            OnStartBattle.Dispatch();
        }

        public void TeamEliminated(LevelTeamController eliminated)
        {
            // Any team other than player2 being eliminated counts as a loss, which can lead to a
            // revive offer in a campaign.
            EndGame(eliminated == player2, false);
        }

        public void NextTurnReady()
        {
            // A turn starts only when both teams are ready and the match is running; a call with
            // any of these three false does nothing.
            if (player1.ReadyForNextTurn && player2.ReadyForNextTurn && _runningGame)
            {
                NextTurnStart();
            }
        }

        void NextTurnStart()
        {
            // The analytics event is logged on every call, even when a turn is already running and
            // no new one starts.
            OnboardingAnalytics.OnNextTurnClicked();
            if (_turnCoroutine == null)
            {
                _turnCoroutine = StartCoroutine(Turn());
            }
        }

        /// <summary>
        /// Plays out one full turn. For each of the four slots, the cards facing each other act in
        /// initiative order, and each card's turn runs to the end before the next begins.
        /// Afterwards the ball is recentred, both teams end their turn, and the next moves are
        /// queued.
        /// </summary>
        IEnumerator Turn()
        {
            OnShowTurnControl.Dispatch(false);

            OnTurnStart.Dispatch();

            MatchCardController player1Card = null;
            MatchCardController player2Card = null;

            for (int i = 0; i < 4; i++)
            {
                player1Card = player1.GetActiveCardController(i);
                player2Card = player2.GetActiveCardController(i);

                MatchCardController first = null;
                MatchCardController second = null;

                if (player1Card == null && player2Card == null)
                    continue;

                if (player1Card != null && player2Card != null)
                {
                    bool currentPlayer1 = true;

                    // The card with higher initiative acts first. On a tie, Random.value decides:
                    // for 4 against 4, a value of 0.5 or more lets player1 go first. Each card's
                    // StartTurn receives the opposing team and the ball.
                    if (player1Card.MatchCard.Initiative != player2Card.MatchCard.Initiative)
                    {
                        currentPlayer1 = player1Card.MatchCard.Initiative > player2Card.MatchCard.Initiative;
                    }
                    else
                    {
                        float coinflip = Random.value;
                        currentPlayer1 = coinflip >= 0.5f;
                    }

                    // Only the first card starts here. The second card acts later, and only if it
                    // has a linked card.
                    if (currentPlayer1)
                    {
                        player1Card.StartTurn(player2, Ball);
                        first = player1Card;
                        second = player2Card;
                    }
                    else
                    {
                        player2Card.StartTurn(player1, Ball);
                        first = player2Card;
                        second = player1Card;
                    }
                }
                else
                {
                    // When only one slot holds a card, that card acts alone and second stays null.
                    if (player1Card != null)
                    {
                        player1Card.StartTurn(player2, Ball);
                        first = player1Card;
                    }

                    if (player2Card != null)
                    {
                        player2Card.StartTurn(player1, Ball);
                        first = player2Card;
                    }
                }

                if (first != null)
                {
                    // Waits one frame at a time until the first card's turn has finished.
                    while (first.RunningTurn)
                    {
                        yield return null;
                    }
                }

                // The second card gets its own action only when its LinkedCardID is nonzero;
                // otherwise the slot ends after the first card.
                if (second != null && second.LinkedCardID != 0)
                {
                    if (second == player1Card)
                        player1Card.StartTurn(player2, Ball);
                    else
                        player2Card.StartTurn(player1, Ball);

                    while (second.RunningTurn)
                    {
                        yield return null;
                    }
                }
            }

            // Stopping the ball's coroutines first means earlier ball motions cannot keep running
            // alongside the recentring tween. The tween lasts 1 s, but only 0.5 s is awaited, so
            // EndTurn runs while the ball is still moving.
            Ball.StopAllCoroutines();
            Ball.StartCoroutine(Ball.Tween(Vector3.zero, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 1f));
            yield return new WaitForSeconds(0.5f);

            player1.EndTurn();
            player2.EndTurn();

            // This is cleared before the running check, so a later NextTurnStart can launch a new
            // turn.
            _turnCoroutine = null;

            // When the match ended during this turn, no AI moves are queued and the button stays
            // disabled.
            if (!_runningGame)
            {
                yield break;
            }

            player2.AITurn();

            // With a NextTurn button and no AIBrain on player1, the player waits on the button.
            // Otherwise player1's move is made by AITurn straight away.
            if (NextTurn && player1.AIBrain == null)
            {
                OnShowTurnControl.Dispatch(true);
            }
            else
            {
                player1.AITurn();
            }
        }

        /// <summary>
        /// Acts only once per running match. It stops any turn in progress, switches off the player
        /// AI toggle and clears player1's readiness. It then branches to the revive offer or to the
        /// delayed ending.
        /// </summary>
        private void EndGame(bool playerWon, bool surrender = false)
        {
            if (!_runningGame)
            {
                return;
            }

            if (_turnCoroutine != null)
            {
                StopCoroutine(_turnCoroutine);
                _turnCoroutine = null;
            }

            if (AIToggleButton)
            {
                AIToggleButton.Toggled = false;
            }

            player1.ReadyForNextTurn = false;
            _runningGame = false;

            if (!playerWon)
            {
                OnboardingAnalytics.OnMatchLost();
            }
            else
            {
                OnboardingAnalytics.OnMatchWon(false);
            }

            // Only a campaign loss that is not a surrender gets a revive offer. Wins, multiplayer
            // losses and surrenders go straight to the end screen after 1 s.
            if (IsCampaing && !playerWon && !surrender)
            {
                StartCoroutine(ShowReviveDelay(0.5f));
            }
            else
            {
                StartCoroutine(ShowEndGameDelay(playerWon, 1.0f));
            }
        }

        private IEnumerator ShowReviveDelay(float time)
        {
            yield return new WaitForSeconds(time);
            DorlaVia.Utils.Singleton<WindowManager>.Instance.OpenWindow(WindowID.ReviveOffer, null, reviveInfo,
                OnCloseRevive);
        }

        /// <summary>
        /// The revive window's result decides the outcome. Only a returned ReviveOfferInfo marked
        /// Revived resumes the match; anything else, including a null result, ends it as a loss
        /// after 1 s.
        /// </summary>
        private void OnCloseRevive(WindowDetail detail, System.Object result)
        {
            if (result is ReviveOfferWindowController.ReviveOfferInfo)
            {
                ReviveOfferWindowController.ReviveOfferInfo info = (ReviveOfferWindowController.ReviveOfferInfo) result;
                if (info.Result == ReviveOfferWindowController.ReviveOfferResult.Revived)
                {
                    reviveInfo = info;
                    // Random.Range with int bounds excludes the upper bound. For a team of 5, the
                    // index is 0 to 4, and a copy of that team member is added to the active
                    // cards.
                    int newCardIndex = Random.Range(0, Settings.PlayerTeam.Length);
                    player1.AddNewCardToActive(Settings.PlayerTeam[newCardIndex]);
                    OnShowTurnControl.Dispatch(true);
                    player1.ReadyForNextTurn = true;
                    // Play resumes without a Turn coroutine. Both teams end their turn, and the
                    // opponent AI plans its move, as after a normal turn.
                    _runningGame = true;

                    player1.EndTurn();
                    player2.EndTurn();

                    if (_runningGame)
                    {
                        player2.AITurn();
                    }

                    return;
                }
            }

            StartCoroutine(ShowEndGameDelay(false, 1.0f));
        }

        /// <summary>
        /// Both branches report the result to PlayFab, update statistics, commit skulls and open
        /// the after-level window 3 s later. Only a win shows fireworks.
        /// </summary>
        private void ProceedEndGame(bool playerWon)
        {
            OnEndBattle.Dispatch(playerWon);
            OnShowTurnControl.Dispatch(false);

            if (playerWon)
            {
                SoundManager.PlaySFX(SoundModel.Instance.MatchWon);

                if (WinnerTable) WinnerTable.ActivateBlueTable();
                if (WinnerTable) WinnerTable.gameObject.SetActive(true);

                OnGameFinished(Result.Victory);
                Fireworks.CreateFireworks(true);
                SendMatchResult(true);
                UpdateStatistics(playerWon);

                CommitSkullsToSkullChest();


                StartCoroutine(ShowWindowDelay(3f));
            }
            else
            {
                SoundManager.PlaySFX(SoundModel.Instance.MatchLost);

                if (WinnerTable) WinnerTable.ActivateRedTable();
                if (WinnerTable) WinnerTable.gameObject.SetActive(true);

                OnGameFinished(Result.Defeat);
                SendMatchResult(false);
                UpdateStatistics(playerWon);

                CommitSkullsToSkullChest();

                StartCoroutine(ShowWindowDelay(3f));
            }
        }

        private void UpdateStatistics(bool playerWon)
        {
            // Settings that are not campaign settings are all counted as multiplayer. Only
            // multiplayer matches log the running match total to Firebase.
            if (Settings is CampaignLevelSettings)
            {
                GlobalData.StatsData.MatchesPlayedCampaign++;
                if (playerWon)
                {
                    GlobalData.StatsData.MatchesWonCampaign++;
                }
                else
                {
                    GlobalData.StatsData.MatchesLostCampaign++;
                }
            }
            else
            {
                GlobalData.StatsData.MatchesPlayedMultiplayer++;

                if (playerWon)
                {
                    GlobalData.StatsData.MatchesWonMultiplayer++;
                }
                else
                {
                    GlobalData.StatsData.MatchesLostMultiplayer++;
                }

                FirebaseManager.LogMatchesPlayed(GlobalData.StatsData.MatchesPlayedMultiplayer, playerWon, 0);
            }
        }

        /// <summary>
        /// Both reports pass the opponent's lost cards first and the player's second. A multiplayer
        /// opponent of a type other than Player or Boss sends no report.
        /// </summary>
        private void SendMatchResult(bool bWon)
        {
            if (Settings is MultiplayerLevelSettings)
            {
                switch (MultiplayerData.CurrentOpponent.Type)
                {
                    case OpponentType.Player:
                        PlayfabManager.Instance.OnMultiplayerMatchCompleted(
                            player2.NumLostCards(), player1.NumLostCards(), bWon, false, IsTournament);
                        break;
                    case OpponentType.Boss:
                        PlayfabManager.Instance.OnMultiplayerBossMatchCompleted(
                            player2.NumLostCards(), player1.NumLostCards(), bWon,
                            Convert.ToInt32(MultiplayerData.CurrentOpponent.PlayfabID));
                        break;
                }
            }
            else if (Settings is CampaignLevelSettings)
            {
                CampaignLevelSettings campaignSettings = (CampaignLevelSettings) Settings;
                // The campaign report sends the season ID, the match's index within the campaign
                // and the level number, all looked up from the settings' season and match IDs.
                ASeason season = SoccerCampaignsManager.Instance.GetSeason(campaignSettings.SeasonID);
                ASeasonMatch match = season.GetSeasonMatch(campaignSettings.MatchID);

                PlayfabManager.Instance.OnMatchFinished(campaignSettings.SeasonID,
                    season.GetCampaignMatchIndex(campaignSettings.MatchID)
                    , match.LevelNumber, player2.NumLostCards(), player1.NumLostCards(), bWon);
            }
        }

        public void Surrender()
        {
            // The surrender flag makes EndGame skip the revive offer, so a surrender is always a
            // final loss.
            EndGame(false, true);
        }

        private void OnSpeedToggled(ToggleButton button)
        {
            if (button.Toggled)
            {
                // Time.timeScale is global, so this speeds up everything, including the
                // WaitForSeconds delays used here, which run on scaled time.
                Time.timeScale = 10f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        /// <summary>
        /// Switching the AI on hides the next-turn button because the AI now plays for player1.
        /// Switching it off does not show the button again here.
        /// </summary>
        private void OnAIToggled(ToggleButton button)
        {
            if (button.Toggled)
            {
                player1.ActivateAI();
                OnShowTurnControl.Dispatch(false);
            }
            else
            {
                player1.DeactivateAI();
            }
        }

        private void SetNextTurnButtonInteractable(bool interactable)
        {
            if (NextTurn != null) NextTurn.interactable = interactable;
            if (NextTurnBlinking != null) NextTurnBlinking.SetActive(interactable);
            if (NextTurnText != null)
            {
                Color color = NextTurnText.color;
                // A disabled button's text drops to half opacity.
                color.a = interactable ? 1.0f : 0.5f;
                NextTurnText.color = color;
            }
        }

        public void ResetAIData()
        {
        }

        /// <summary>
        /// Opens play. A leftover turn handle is logged and cleared, the opponent's AI is switched
        /// on and the player AI toggle is reset to off. _runningGame is set last, so NextTurnReady
        /// cannot start a turn before this setup has run.
        /// </summary>
        public void StartGame()
        {
            OnboardingAnalytics.OnMatchStarted();
            OnShowTurnControl.Dispatch(true);

            if (_turnCoroutine != null)
            {
                Debug.LogError("Not clear corutine");
                _turnCoroutine = null;
            }

            player2.ActivateAI();

            if (AIToggleButton && AIToggleButton.Toggled)
                AIToggleButton.Toggled = false;
            _runningGame = true;
        }

        public void StartTutorial()
        {
        }

        void OnEnable()
        {
            if (NextTurn)
            {
                NextTurn.onClick.AddListener(NextTurnPressed);
            }

            if (AIToggleButton != null)
            {
                AIToggleButton.OnToggleChangedSignal.AddListener(OnAIToggled);
            }

            if (SpeedToggleButton)
            {
                SpeedToggleButton.OnToggleChangedSignal.AddListener(OnSpeedToggled);
            }

            // Every subscription made here is undone in OnDisable.
            OnShowTurnControl.AddListener(SetNextTurnButtonInteractable);
        }

        /// <summary>
        /// Every listener OnEnable adds is removed here, so each enable adds it only once.
        /// </summary>
        void OnDisable()
        {
            if (NextTurn)
            {
                NextTurn.onClick.RemoveListener(NextTurnPressed);
            }

            if (AIToggleButton != null)
            {
                AIToggleButton.OnToggleChangedSignal.RemoveListener(OnAIToggled);
            }

            if (SpeedToggleButton)
            {
                SpeedToggleButton.OnToggleChangedSignal.RemoveListener(OnSpeedToggled);
            }

            OnShowTurnControl.RemoveListener(SetNextTurnButtonInteractable);
        }

        private void NextTurnPressed()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // This only marks player1 as ready. The turn itself starts once NextTurnReady finds
            // both teams ready.
            player1.ReadyForNextTurn = true;
        }

        void OnGameFinished(Result result)
        {
            BattleResult = result;
        }


        void LogMatchEnd(Result matchResult)
        {
        }

        private IEnumerator TutorialProceedToNextLevel(float time)
        {
            yield return new WaitForSeconds(time);
        }

        private void TutorialOnNextOpponentLoaded()
        {
        }


        private void OnContinueTutorialResult(WindowDetail windowDetail, object result)
        {
        }

        private IEnumerator RestartDelay(float time)
        {
            yield return new WaitForSeconds(time);
        }

        private IEnumerator RestartDelayTutorial(float time)
        {
            yield return new WaitForSeconds(time);
        }

        private IEnumerator ShowEndGameDelay(bool playerwon, float time)
        {
            // WaitForSeconds uses scaled time, so at the 10x speed toggle this delay is ten times
            // shorter in real time.
            yield return new WaitForSeconds(time);
            ProceedEndGame(playerwon);
        }

        /// <summary>
        /// Shows the winner table, then waits before opening the after-level window. At normal
        /// speed the window appears about 4 s after EndGame.
        /// </summary>
        private IEnumerator ShowWindowDelay(float time)
        {
            if (WinnerTable)
            {
                WinnerTable.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(time);
            ShowAfterlevelWindow();
        }

        /// <summary>
        /// The tutorial is told it has finished before the window opens. The window is chosen by
        /// settings type and receives this manager as its context; other settings types open no
        /// window.
        /// </summary>
        private void ShowAfterlevelWindow()
        {
            if (_tutorialLevelController != null)
            {
                _tutorialLevelController.TutorialFinished();
            }

            if (Settings is MultiplayerLevelSettings)
            {
                WindowMgr.OpenWindow(WindowID.AfterLevelWindow, null, this);
            }
            else if (Settings is CampaignLevelSettings)
            {
                WindowMgr.OpenWindow(WindowID.AfterLevelCampaign, null, this);
            }
        }

        public void ShowBonusPopup(MatchBonusLocalization.BonusTerm bonusTerm, Vector2 position)
        {
        }

        void ResetAnimations()
        {
        }

        /// <summary>
        /// Skulls are added only when the SkullChest timer is missing, has no expiry or has already
        /// expired. The count is the opponent's cards no longer active or stacked, clamped to 0–8.
        /// Example: 10 team cards with 3 active and 2 stacked gives 5; 12 with 1 active and none
        /// stacked gives 11, clamped to 8. The stats are saved immediately.
        /// </summary>
        private void CommitSkullsToSkullChest()
        {
            var timerInfo = DorlaVia.Utils.Singleton<TimerManager>.Instance.tm.GetTimerInfo("SkullChest");
            if (timerInfo == null || timerInfo.ExpireTicks <= 0 || timerInfo.IsExpired)
            {
                GlobalData.StatsData.ChestSkullsAdded = Mathf.Clamp(
                    player2.numOfTeamCards - (player2.NumActiveCards() + player2.NumStackCards()), 0, 8);
                GlobalData.StatsData.ChestSkulls += GlobalData.StatsData.ChestSkullsAdded;
                GlobalData.StatsDS.Save();
            }
        }

        /// <summary>
        /// Clears the tutorial bubbles and marks player1 ready as the next-turn button would. It
        /// then records the game tutorial as completed and saves the hints.
        /// </summary>
        public void TutorialGameBtnWindowCallback(WindowDetail wd, object context)
        {
            _tutorialLevelController.DestroyBubbles();
            NextTurnPressed();

            GlobalData.HintsData.TutorialCompleted(new List<string>() {"GameTutorial1Played"});
            GlobalData.HintsData.Save();
        }
    }
}
