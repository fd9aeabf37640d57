/*
 * Drives the UI of one chest slot whose unlock countdown lives on a TimerController that other
 * slots can share. The slot treats that timer as its own only while GroupTimer.TimerParam equals
 * its UniqueID. Every redraw goes through OnTimerStateChange, which runs on the timer's state
 * signal and on the slot's chest-data change signal. It combines timer state, ownership and
 * whether a chest sits in the slot to pick which graphics and buttons show. Open and Skip both
 * open the speed-up window; on close with a result, the slot either claims at once or opens the
 * claim window.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Core.Utils;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    /// <summary>
    /// Relies on OnEnable running before any click, because every handler reads GroupTimer and the
    /// slot's chest data through SlotIndex.
    /// </summary>
    public class LinkedChestTimer : MonoBehaviour
    {
        [Header("Buttons")]
        public Button OpenButton;
        public Button PreviewButton;
        public Button SkipButton;
        public Button ClaimButton;

        /// <summary>
        /// Optional: every use is null-checked; set active while a chest is waiting to be opened or
        /// this slot's chest is ready to claim.
        /// </summary>
        [Header("Animation")]
        public ActiveAnimationController ActiveAnimationController;

        /// <summary>
        /// Optional; only the new-chest animation uses it.
        /// </summary>
        public ChestSlotAnimation ChestSlotAnimation;

        [Header("Chest")]
        public GameObject EmptyChestGO;
        public GameObject ChestGO;      
        
        public Image ChestImage;
        public GameObject NoTimerIco;

        [Header("Chest Timer Setup")]
        public TimerController GroupTimer;
        public TextMeshProUGUI TimerText;

        /// <summary>
        /// Selects the slot's chest data and builds the key "Slot" + SlotIndex for the reward and
        /// open-chest lookups; e.g. 3 gives "Slot3".
        /// </summary>
        [Range(1, 4)]
        public int SlotIndex = 1;
        /// <summary>
        /// Compared for exact equality with GroupTimer.TimerParam; the Expired branch writes values
        /// of the form "slot" + index, e.g. "slot2".
        /// </summary>
        public string UniqueID;

        private void OnEnable()
        {
            OpenButton.onClick.AddListener(OnOpenClicked);
            PreviewButton.onClick.AddListener(OnOpenClicked);
            SkipButton.onClick.AddListener(OnSkipClicked);
            ClaimButton.onClick.AddListener(OnClaimClicked);

            // The time-change listener is not added here; it is attached only while this slot owns
            // a running countdown.
            GroupTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);

            Data.GlobalData.TruhlyData.GetTruhla(SlotIndex).OnChangedSignal.AddListener(OnTruhlaDataChanged);

            // Draws the current state straight away, because no state signal may arrive before the
            // slot is shown.
            UpdateGraphic();
        }

        private void OnDisable()
        {
            if (GroupTimer != null)
            {
                // Removing the time listener here covers the case where the slot is disabled while
                // its countdown is still running.
                GroupTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);
            }

            if (OpenButton != null)
            {
                OpenButton.onClick.RemoveListener(OnOpenClicked);
            }

            if (PreviewButton != null)
            {
                PreviewButton.onClick.RemoveListener(OnOpenClicked);
            }

            if (SkipButton != null)
            {
                SkipButton.onClick.RemoveListener(OnSkipClicked);
            }

            if (ClaimButton != null)
            {
                ClaimButton.onClick.RemoveListener(OnClaimClicked);
            }
            
            Data.GlobalData.TruhlyData.GetTruhla(SlotIndex).OnChangedSignal.RemoveListener(OnTruhlaDataChanged);
        }

        /// <summary>
        /// Entry points for outside callers that take the same path as the Open and Claim buttons,
        /// click sound included.
        /// </summary>
        public void OpenTutorialChest()
        {
            OnOpenClicked();
        }

        public void ClaimTutorialChest()
        {
            OnClaimClicked();
        }

        /// <summary>
        /// A change to the slot's chest data redraws using the timer's current state; the timer
        /// itself is unchanged.
        /// </summary>
        private void OnTruhlaDataChanged(Truhla truhla)
        {
            UpdateGraphic();
        }

        /// <summary>
        /// Replays GroupTimer.State through the state handler so data changes and enabling share
        /// one drawing path.
        /// </summary>
        private void UpdateGraphic()
        {
            OnTimerStateChange(GroupTimer.State);
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);

            string slotKey = "Slot" + SlotIndex;
            // May be null; the branches below fall back to the chest's own unlock time or leave
            // the no-timer icon hidden.
            ChestSlotReward chestReward = Singleton<ChestManager>.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotKey));

            // Only logs the mismatch; drawing continues with a null reward.
            if (chestReward == null && truhla.ChestID != ChestID.Undefined)
            {
                Debug.LogError("null reward but chest is not undefined");
            }

            switch (newState)
            {
                // No timer at all: the slot shows as empty with no buttons, whatever chest data it
                // holds.
                case TimerController.TimerState.Undefined:
                    TimerText.gameObject.SetActive(false);
                    OpenButton.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    SkipButton.gameObject.SetActive(false);
                    ClaimButton.gameObject.SetActive(false);

                    ChestGO.gameObject.SetActive(false);
                    EmptyChestGO.gameObject.SetActive(true);   
                    
                    if (ActiveAnimationController != null)
                    {
                        ActiveAnimationController.IsActive = false; 
                    }

                    break;
                // The timer exists but is stopped, so a chest in the slot waits to be opened with
                // the Open button.
                case TimerController.TimerState.NotRunning:
                    if (truhla.ChestID != ChestID.Undefined)
                    {
                        int unlockSeconds;

                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);                        
                        
                        ChestGO.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;
                        
                        ShowNewChestAnim(truhla, chest);
                        
                        OpenButton.gameObject.SetActive(true);

                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = true; 
                        }
                        
                        // The per-slot reward's UT overrides the chest's default unlock time; e.g.
                        // UT 0 shows the no-timer icon once the album tutorial has played.
                        if (chestReward != null)
                        {
                            if (chestReward.UT == 0 && GlobalData.HintsData.AlbumTutorial5Played)
                            {
                                NoTimerIco.gameObject.SetActive(true);
                            }
                            else
                            {
                                NoTimerIco.gameObject.SetActive(false);
                            }

                            unlockSeconds = chestReward.UT;
                        }
                        else
                        {
                            unlockSeconds = chest.UnlockSeconds;
                        }

                        TimerText.gameObject.SetActive(true);
                        // Shows the unlock duration the chest would need, not a live countdown.
                        TimerText.text = DateTimeHelper.TimeToStringHighest2(unlockSeconds);
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);

                        OpenButton.gameObject.SetActive(false);

                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = false; 
                        }

                        TimerText.gameObject.SetActive(false);
                    }

                    // These three never show while stopped, whether or not a chest is present.
                    SkipButton.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    ClaimButton.gameObject.SetActive(false);

                    break;
                // A countdown is running, but it may belong to another slot; Preview is offered
                // for any slot holding a chest.
                case TimerController.TimerState.Running:
                    if (truhla.ChestID != ChestID.Undefined)
                    {
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

                        ChestGO.gameObject.SetActive(true);
                        PreviewButton.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);

                        ChestImage.sprite = chest.ChestClosedIcon;
                        
                        if(chestReward != null && chestReward.UT == 0)
                            NoTimerIco.gameObject.SetActive(true);
                        else
                            NoTimerIco.gameObject.SetActive(false);
                    
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        PreviewButton.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                    }

                    // Only the owning slot shows the live countdown and Skip; other slots show no
                    // action buttons.
                    if (UniqueID == GroupTimer.TimerParam)
                    {
                        TimerText.gameObject.SetActive(true);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(true);
                        ClaimButton.gameObject.SetActive(false);

                        // Updates the text on every tick, and the direct call fills it in
                        // immediately instead of waiting for the first tick.
                        GroupTimer.SignalOnTimeChange.AddListener(OnTimeUpdate);
                        OnTimeUpdate(GroupTimer.GetRemainingTimeInSeconds());
                    }
                    else
                    {
                        TimerText.gameObject.SetActive(false);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(false);
                       
                        // A slot waiting behind another slot's countdown can still play its
                        // new-chest animation here.
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ShowNewChestAnim(truhla, chest);
                    }

                    if (ActiveAnimationController != null)
                    {
                        ActiveAnimationController.IsActive = false; 
                    }

                    break;
                case TimerController.TimerState.Expired:
                    // A TimerParam that is not one of the four slot names is handed to the first
                    // occupied slot: the timer is restarted at zero seconds under "slot" + index
                    // and expired again, so that slot becomes the owner of an expired timer.
                    if (GroupTimer.TimerParam != "slot1" &&
                        GroupTimer.TimerParam != "slot2" &&
                        GroupTimer.TimerParam != "slot3" &&
                        GroupTimer.TimerParam != "slot4")
                    {
                        int iSlotIndex = GlobalData.TruhlyData.GetIndexOfFirstOccupiedSlot();

                        // An index of 0 or less means no slot is occupied, and the timer is left
                        // as it is.
                        if (iSlotIndex > 0)
                        {
                            GroupTimer.StartTimer(0, "slot" + iSlotIndex);
                            GroupTimer.ExpireTimer();
                        }
                    }

                    if (truhla.ChestID != ChestID.Undefined)
                    {
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

                        ChestGO.gameObject.SetActive(true);
                        PreviewButton.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);

                        ChestImage.sprite = chest.ChestClosedIcon;
                        
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        PreviewButton.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                    }

                    // The owning slot's chest is ready: only Claim shows, and the tick listener is
                    // dropped since no countdown remains.
                    if (UniqueID == GroupTimer.TimerParam)
                    {
                        TimerText.gameObject.SetActive(false);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(true);
                        if (chestReward != null && chestReward.UT == 0)
                        {
                            NoTimerIco.gameObject.SetActive(true);
                        }
                        else
                        {
                            NoTimerIco.gameObject.SetActive(false);
                        }

                        GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);

                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = true; 
                        }
                    }
                    else
                    {
                        TimerText.gameObject.SetActive(false);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(false);

                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = false; 
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        /// <summary>
        /// Clears NewFlag on the slot data, so the animation plays once per newly placed chest;
        /// without an animation object the flag stays set.
        /// </summary>
        private void ShowNewChestAnim(Truhla truhla, Chest chest)
        {
            // show animation if new
            if (truhla.NewFlag && ChestSlotAnimation != null)
            {
                truhla.NewFlag = false;
                ChestSlotAnimation.gameObject.SetActive(true);
                ChestSlotAnimation.Animate(chest.ChestClosedIcon);
            }
        }

        /// <summary>
        /// Receives seconds left from the timer's tick signal; formatted the same way as the unlock
        /// time shown while stopped.
        /// </summary>
        private void OnTimeUpdate(double remainingTime)
        {
            TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        private void OnOpenClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

            WindowDetail slotSpeedupWndDetail = Singleton<WindowManager>.Instance.OpenWindow(WindowID.BriefcaseSpeedup,
                                                                                             null,
                                                                                             ChestSlotSpeedupSetup.GetNew(chest, SlotIndex, UniqueID, GroupTimer.TimerID, false)
                                                                                            );
            // Subscribed per window opened; the handler unsubscribes itself on close.
            slotSpeedupWndDetail.OnClosed += OnSpeedupWndClosed;
        }

        private void OnSkipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            Chest chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

            WindowDetail slotSpeedupWndDetail = Singleton<WindowManager>.Instance.OpenWindow(WindowID.BriefcaseSpeedup,
                                                                                             null,
                                                                                             ChestSlotSpeedupSetup.GetNew(chest, SlotIndex, UniqueID, GroupTimer.TimerID, true)
                                                                                            );
            slotSpeedupWndDetail.OnClosed += OnSpeedupWndClosed;
        }

        private void OnSpeedupWndClosed(WindowDetail speedupWindowDetail, object result)
        {
            // Unsubscribes first so this window detail never calls back into the slot again.
            speedupWindowDetail.OnClosed -= OnSpeedupWndClosed;

            // Any other result, such as a plain close, leaves the slot unchanged.
            if (result is ChestSlotSpeedupResult)
            {
                // Clears this slot's expired timer so the slot leaves the Expired state before
                // claiming.
                if (GroupTimer.State == TimerController.TimerState.Expired && GroupTimer.TimerParam == UniqueID)
                {
                    GroupTimer.RemoveExpiredTimer();
                }

                // Proceeds when the timer is still expired or the shared timer now belongs to
                // another slot, meaning this slot's countdown is no longer running.
                if (GroupTimer.State == TimerController.TimerState.Expired || GroupTimer.TimerParam != UniqueID)
                {
                    ChestSlotSpeedupResult speedupResult = (ChestSlotSpeedupResult) result;

                    // After the album tutorial, a speed-up without Skip claims directly; otherwise
                    // the claim window opens without the PlayFab open call.
                    if (GlobalData.HintsData.AlbumTutorial5Played && !speedupResult.SkipUsed)
                    {
                        OnClaimClicked();
                    }
                    else
                    {
                        Singleton<WindowManager>.Instance.OpenWindow(WindowID.ClaimBriefcaseWindow, 
                                                                     null,
                                                                     SlotIndex);
                    }
                }
            }
        }

        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Clears this slot's expired timer before opening, so the slot leaves Expired; another
            // slot's stays. When reached through the speed-up window, this call repeats the earlier
            // removal.
            if (GroupTimer.TimerParam == UniqueID)
                GroupTimer.RemoveExpiredTimer();
            // Read before the open request; its ChestID is what gets logged below.
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);

            // Guards the open request to the four valid slots; the claim window below still opens
            // for any index.
            if (SlotIndex >= 1 && SlotIndex <= 4)
            {
                string slotKey = "Slot" + SlotIndex;
                Singleton<PlayfabManager>.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID(slotKey), true);
                // Hidden at once so the chest cannot be claimed a second time before the next
                // redraw.
                ClaimButton.gameObject.SetActive(false);
            }

            FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(truhla.ChestID));

            Singleton<WindowManager>.Instance.OpenWindow(WindowID.ClaimBriefcaseWindow,
                                                         null,
                                                         SlotIndex);
        }
    }
}
