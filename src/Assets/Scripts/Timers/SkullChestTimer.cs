/*
 * Drives the skull chest widget, which counts StatsData.ChestSkulls up to SkullsToUnlock and then
 * offers an open button. Opening resets the skull count, starts Timer for the chest's unlock time
 * and shows a loading state. It then asks PlayfabManager to add a skull chest, and
 * OnSkullChestLoaded swaps the loading state for the countdown. UpdateState decides which of skull
 * count, countdown and open button is visible; it runs on enable, on every timer state change and
 * after opening. Newly added skulls (ChestSkullsAdded) are shown once through SkullAddedAnimation
 * before the final count is written.
 */
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    public class SkullChestTimer : MonoBehaviour
    {
        #region Header References

        [Header("References")]
        public Button InfoButton;
        public GameObject Info;
        public Button OpenButton;
        public TextMeshProUGUI SkullCountText;
        public GameObject SkullCountDisplay;
        public TextMeshProUGUI TimerText;
        public GameObject TimerDisplay;
        public ActiveAnimationController ActiveAnimationController;
        public TimerController Timer;
        public SkullAddedAnimation SkullAdded;
        public GameObject OpenChestObj;
        public GameObject LoadingChestObj;
        public Image Backgrnd;

        #endregion

        #region Header Chest Setup

        [Header("Chest Setup")]
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;

        /// <summary>
        /// Number of skulls needed to unlock the chest, which is also the cap on the displayed
        /// count.
        /// </summary>
        public int SkullsToUnlock = 25;
        public Image Chest1Image;
        public Color InactiveColor = Color.white;

        #endregion

        #region Private variables

        /// <summary>
        /// Skull count clamped to SkullsToUnlock by UpdateState. AfterSkullAnimation writes it once
        /// the animation ends.
        /// </summary>
        private int _skullsGot;

        #endregion

        /// <summary>
        /// Static, so every SkullChestTimer gives its Timer this same id in Awake.
        /// </summary>
        public static string TimerID = "SkullChest";

        /// <summary>
        /// Reads false and ignores writes when Info is unassigned.
        /// </summary>
        private bool showedInfo
        {
            get { return Info == null ? false : Info.activeSelf; }
            set { if (Info != null) { Info.SetActive(value); } }
        }

        private void Awake()
        {
            this.Timer.TimerID = TimerID;
        }

        /// <summary>
        /// Set while the SkullAdded animation is pending. While it is set, SetSkullCount leaves the
        /// count text alone until AfterSkullAnimation clears the flag.
        /// </summary>
        private bool runningAnimation;

        #region behaviour

        private void OnEnable()
        {
            // Runs before the listeners attach, so the first view comes straight from the current
            // stats and timer state.
            UpdateState();

            this.Timer.SignalOnTimerStateChange.AddListener(OnTimerChanged);
            this.OpenButton.onClick.AddListener(OnOpenClicked);
            Singleton<PlayfabManager>.Instance.OnSkullChestLoaded.AddListener(OnLoaded);

            if (this.InfoButton)
            {
                this.InfoButton.onClick.AddListener(OnInfoClick);
            }
        }

        

        private void OnDisable()
        {
            this.Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            this.OpenButton.onClick.RemoveListener(OnOpenClicked);
            Singleton<PlayfabManager>.Instance.OnSkullChestLoaded.RemoveListener(OnLoaded);

            if (this.InfoButton)
            {
                this.InfoButton.onClick.RemoveListener(OnInfoClick);
            }
        }

        private void OnTimerChanged(TimerController.TimerState state)
        {
            UpdateState();
        }

        #endregion

        /// <summary>
        /// Listener for Timer.SignalOnTimeChange, attached by UpdateState only while the timer
        /// runs.
        /// </summary>
        public void UpdateTime(double remainingTime)
        {
            this.TimerText.text = remainingTime.TimeToStringHighest2();
        }

        private void UpdateState()
        {
            // Example: ChestSkulls 30 with SkullsToUnlock 25 gives _skullsGot 25.
            _skullsGot = Mathf.Min(Data.GlobalData.StatsData.ChestSkulls, this.SkullsToUnlock);

            SetSkullCount(_skullsGot);
            
            var isTimerRunning = Timer.State == TimerController.TimerState.Running;

            if (isTimerRunning)
            {
                TimerDisplay.SetActive(true);
                SkullCountDisplay.SetActive(false);

                // Removing before adding keeps a single UpdateTime listener however often
                // UpdateState runs while the timer is running.
                Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
                Timer.SignalOnTimeChange.AddListener(UpdateTime);
            }
            else
            {
                TimerDisplay.SetActive(false);

                Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            }

            // Openable needs enough skulls and no running countdown. At 25/25 with the timer
            // stopped, the open button shows and the skull count hides. While the timer runs,
            // neither the skull count nor the open button shows.
            var openable = this._skullsGot >= this.SkullsToUnlock && !isTimerRunning;

            SkullCountDisplay.SetActive(!openable && !isTimerRunning);
            this.OpenButton.gameObject.SetActive(openable);

            if (this.InfoButton)
            {
                this.InfoButton.gameObject.SetActive(!openable);
            }

            if (this.ActiveAnimationController != null)
            {
                this.ActiveAnimationController.IsActive = openable;
            }

            // The chest image stays tinted with InactiveColor unless the chest can be opened.
            Chest1Image.color = (openable) ? Color.white : InactiveColor;
        }

        private void OnOpenClicked()
        {
            var chestSO = Data.SoccerCurrency.SoccerInstance.GetChest(this.ChestID, this.SecondaryID);

            // Skulls are reset and saved before the timer starts, so the UpdateState call below
            // sees a count of 0 and a running timer.
            Data.GlobalData.StatsData.ChestSkulls = 0;
            Data.GlobalData.StatsDS.Save();

            FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(this.ChestID));

            // The countdown length comes from the chest definition's UnlockSeconds, and no param
            // is passed.
            Timer.StartTimer(chestSO.UnlockSeconds, null);
            UpdateState();
            // UpdateState has just shown TimerDisplay for the running timer. It is hidden again,
            // with the loading object and background shown, until OnLoaded reveals it.
            TimerDisplay.SetActive(false);
            this.OpenChestObj.SetActive(false);
            this.LoadingChestObj.SetActive(true);
            this.Backgrnd.gameObject.SetActive(true);

            Singleton<PlayfabManager>.Instance.AddChestToPlayer(Playfab.Data.ChestSlotID.SkullSlot, ChestID.Skull, false, false, true, -1);
        }

        private void OnInfoClick()
        {
            if (Info)
            {
                // Each click flips the Info panel between shown and hidden.
                showedInfo = !showedInfo;
                Info.gameObject.SetActive(showedInfo);
            }
        }

        private void SetSkullCount(int count)
        {
            // While an animation is pending, the count text is left for AfterSkullAnimation to
            // write.
            if (runningAnimation)
            {
                return;
            }

            // Pending added skulls are used once: the counter is zeroed and saved before the
            // animation starts, so later calls show the plain count.
            if (Data.GlobalData.StatsData.ChestSkullsAdded > 0 && SkullAdded)
            {
                var skullsAdded = Data.GlobalData.StatsData.ChestSkullsAdded;
                Data.GlobalData.StatsData.ChestSkullsAdded = 0;
                Data.GlobalData.StatsData.Save();

                // Count before this batch. Example: ChestSkulls 27 and ChestSkullsAdded 3 give
                // prev 24, so the text shows "24/25" and the animation gets +1 (clamped count 25
                // minus 24). If prev already reached SkullsToUnlock, there is no animation and the
                // count is written directly.
                var prevSkullCount = Data.GlobalData.StatsData.ChestSkulls - skullsAdded;

                if (prevSkullCount < this.SkullsToUnlock)
                {
                    this.SkullCountText.text = string.Format("{0}/{1}", prevSkullCount.ToString(),
                        this.SkullsToUnlock.ToString());
                    SkullAdded.gameObject.SetActive(true);
                    // AfterSkullAnimation is stored as the callback and writes the final count.
                    SkullAdded.AddSkull(count - prevSkullCount, AfterSkullAnimation);
                    runningAnimation = true;
                    return;
                }
            }
            else
            {
                if (SkullAdded)
                {
                    SkullAdded.gameObject.SetActive(false);
                }
                runningAnimation = false;
            }

            this.SkullCountText.text = string.Format("{0}/{1}", count.ToString(), this.SkullsToUnlock.ToString());
        }

        /// <summary>
        /// Runs through SkullAddedAnimation.AfterSkullAdded. It clears the pending flag and shows
        /// the clamped count.
        /// </summary>
        private void AfterSkullAnimation()
        {
            runningAnimation = false;
            this.SkullCountText.text = string.Format("{0}/{1}", _skullsGot.ToString(), this.SkullsToUnlock.ToString());
        }

        /// <summary>
        /// Handler for OnSkullChestLoaded. It hides the loading object and background and reveals
        /// the countdown that OnOpenClicked hid.
        /// </summary>
        private void OnLoaded()
        {
            if (this.LoadingChestObj)
            {
                LoadingChestObj.SetActive(false);
            }

            if (this.LoadingChestObj)
            {
                Backgrnd.gameObject.SetActive(false);
            }
            if (this.LoadingChestObj)
            {
                TimerDisplay.SetActive(true);
            }
        }
    }
}
