/*
 * Runs the match screen: PrepareScreen takes the first LevelSettings from its arguments, applies
 * it to the MatchManager, plays the start sound, shows the autoplay button only for players with
 * enough multiplayer matches, and enables the start animators. OnScreenReady then triggers their
 * "Deal" animation and starts either the tutorial or the game. The potions button follows the
 * MatchManager's turn-control signal and only appears in campaign matches. The potion window
 * receives _infoPotions and returns a replacement, whose newly bought potions are applied one by
 * one. Pausing works through Time.timeScale and is undone when the screen is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using DorlaVia.Controller.Screen;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Windows;
using DG.Tweening;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelScreenController : PuppetBaseScreenController
    {
        [Header("UI")] public Button OptionsButton;
        public Button AutoplayButton;
        public Button Potions;
        public GameObject PotionAlarm;

        [Header("Screen Objects")]
        public Camera Camera;

        [Space(10)] public MatchManager MatchManager;
        public LevelSettings Settings;
        public Animator[] StartAnimators;

        [Space(10)] 
        [SerializeField]
        [DisableInInspector]
        private bool _paused;

        /// <summary>
        /// Potion offer state shared with the potion window: it is passed in when the window opens
        /// and replaced by whatever the window returns.
        /// </summary>
        private OfferPotionsWindowController.PotionsInfo _infoPotions;

        /// <summary>
        /// The setter goes through SetPaused so the previous time scale is saved and restored,
        /// instead of writing _paused directly.
        /// </summary>
        public bool Paused
        {
            get
            {
                return _paused;
            }
            set
            {
                SetPaused(value);
            }
        }

        /// <summary>
        /// Listeners added here are removed in OnDisable under the same null checks, so each pair
        /// stays matched. ShowPotions is only subscribed when both the MatchManager and the button
        /// exist.
        /// </summary>
        private void OnEnable()
        {
            if (OptionsButton != null)
                OptionsButton.onClick.AddListener(OnOptionsClicked);
            if (Potions != null)
                Potions.onClick.AddListener(OnPotionsClicked);

            if (MatchManager != null && Potions != null)
                MatchManager.OnShowTurnControl.AddListener(ShowPotions);
        }

        private void OnDisable()
        {
            if (OptionsButton != null)
                OptionsButton.onClick.RemoveListener(OnOptionsClicked);
            if (Potions != null)
                Potions.onClick.RemoveListener(OnPotionsClicked);
            
            if (MatchManager != null && Potions != null)
                MatchManager.OnShowTurnControl.RemoveListener(ShowPotions);
        }

        public override void PrepareScreen(params object[] list)
        {
            base.PrepareScreen(list);


            Settings = list.GetType<LevelSettings>();
            // Array.Find yields the first element that is a LevelSettings, or null when the list
            // holds none; in that case Initialize applies nothing.
            Settings = (LevelSettings) Array.Find(list, item => item is LevelSettings);

            // Autoplay appears only after more than five multiplayer matches: 5 played keeps it
            // hidden, 6 shows it.
            if (GlobalData.StatsData.MatchesPlayedMultiplayer <= 5)
            {
                AutoplayButton.gameObject.SetActive(false);
            }
            else
            {
                AutoplayButton.gameObject.SetActive(true);
            }

            Initialize();

            if (StartAnimators != null)
                for (int i = 0; i < StartAnimators.Length; i++)
                {
                    StartAnimators[i].enabled = true;
                }

            // A new PotionsInfo is created on each preparation, so the alarm and window start from
            // its initial state rather than the last level's purchases.
            _infoPotions = new OfferPotionsWindowController.PotionsInfo();
        }

        public override void OnScreenReady()
        {
            base.OnScreenReady();


            if (StartAnimators != null)
                for (int i = 0; i < StartAnimators.Length; i++)
                {
                    StartAnimators[i].SetTrigger("Deal");
                }

            // A player with no multiplayer wins gets the tutorial instead of a normal start.
            if (GlobalData.StatsData.MatchesWonMultiplayer == 0)
            {
                MatchManager.RunLevelTutorial();
            }
            else
            {
                MatchManager.StartGame();
            }
        }

        /// <summary>
        /// Receives the turn-control signal; outside campaign matches the button is hidden whatever
        /// show says.
        /// </summary>
        private void ShowPotions(bool show)
        {
            if (Potions == null)
                return;

            if (MatchManager.IsCampaing)
            {
                Potions.gameObject.SetActive(show);
                PotionAlarmUpdate();
            }
            else
            {
                Potions.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The alarm stays visible unless Bought has exactly three entries and all are true, e.g.
        /// [true, true, false] keeps it on; a null array or another length also keeps it on.
        /// </summary>
        private void PotionAlarmUpdate()
        {
            if (PotionAlarm != null)
            {
                bool showAlarm = true;
                if (_infoPotions.Bought != null && _infoPotions.Bought.Length == 3)
                {
                    bool done = true;
                    for (int i = 0; i < _infoPotions.Bought.Length; i++)
                    {
                        done = done && _infoPotions.Bought[i];
                    }

                    showAlarm = !done;
                }
                
                PotionAlarm.SetActive(showAlarm);
            }
        }

        public override void OnScreenActivationChange(bool activated)
        {
            base.OnScreenActivationChange(activated);

            // Restores normal speed and unpauses when the screen is left, so a pause made here does
            // not freeze what follows.
            if (!activated)
            {
                Time.timeScale = 1;
                _paused = false;
            }
        }

        private void OnOptionsClicked()
        {
            // Settings must be set here, since its IsTutorial flag is read; the window's result
            // comes back in OnOptionsClosed.
            WindowManager.Instance.OpenWindow(WindowID.LevelSettingsWindow, null, Settings.IsTutorial, OnOptionsClosed);
        }
        
        private void OnPotionsClicked()
        {
            WindowManager.Instance.OpenWindow(WindowID.OfferPotionWindow, null, _infoPotions, OnPotionReturn);
        }

        /// <summary>
        /// Results that are not PotionsInfo, such as a null from a closed window, are ignored. The
        /// coroutine keeps its own reference to the bought list, so clearing BoughtPotions
        /// afterwards does not stop it but prevents the same potions being applied again on the
        /// next return.
        /// </summary>
        void OnPotionReturn(WindowDetail window, object result)
        {
            if (result is OfferPotionsWindowController.PotionsInfo)
            {
                _infoPotions = (OfferPotionsWindowController.PotionsInfo) result;
                if (_infoPotions.BoughtPotions != null && _infoPotions.BoughtPotions.Count > 0)
                {
                    StartCoroutine(UsePotionsCoroutine(_infoPotions.BoughtPotions));
                }
                _infoPotions.BoughtPotions = null;
                PotionAlarmUpdate();
            }
        }

        /// <summary>
        /// Applies one potion every half second; WaitForSeconds runs on scaled time, so while
        /// paused the next potion waits.
        /// </summary>
        IEnumerator UsePotionsCoroutine(List<OfferPotionsWindowController.Potion> potions)
        {
            for (int i = 0; i < potions.Count; i++)
            {
                OfferPotionsWindowController.UsePotion(potions[i], MatchManager);
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void OnOptionsClosed(WindowDetail windowDetail, object result)
        {
            // Only the exact string "surrender" ends the match; other results do nothing.
            if (result is string && (string) result == "surrender")
            {
                MatchManager.Surrender();
            }
        }

        private void Initialize()
        {
            if (Settings != null)
            {
                InitFromSettings();
            }
        }

        #region PAUSE

        /// <summary>
        /// The time scale in effect when pausing began, restored on unpause.
        /// </summary>
        private float _previousTimeScale;
        
        /// <summary>
        /// The early return makes a repeated pause a no-op; without it a second pause would save 0
        /// as the previous scale and unpausing would leave time frozen.
        /// </summary>
        private void SetPaused(bool state)
        {
            if (_paused == state)
                return;

            if (state)
            {
                _previousTimeScale = Time.timeScale;
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = _previousTimeScale;
            }

            _paused = state;
        }

        #endregion

        #region Show Info

        /// <summary>
        /// The start sound plays whenever Settings exists, even if no MatchManager is assigned.
        /// </summary>
        private void InitFromSettings()
        {
            if (Settings != null)
            {
                if (MatchManager != null)
                    MatchManager.ApplySettings(Settings);
                SoundManager.PlaySFX(SoundModel.Instance.MatchStart);
            }
        }

        #endregion

    }
}
