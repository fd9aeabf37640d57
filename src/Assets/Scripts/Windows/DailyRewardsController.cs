/*
 * Shows a 30-day daily reward calendar that marks each day as claimed, claimable or locked, and
 * lets the player claim today's reward directly or by watching a rewarded video.
 * PrepareToOpenWindow builds the grid through RefreshRewards with the claim and video buttons
 * hidden, and OnWindowOpened then reveals the right button after a real-time delay. The reward
 * manager's claim-state and timer signals drive RefreshRewards and the countdown text, so the grid
 * redraws itself after a claim. Item views are pooled in two arrays and reused on every refresh,
 * and _currentDayIndex, set by RefreshRewards, is shared by the scroll animation and the
 * doubled-value label.
 */
using System.Collections;

using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Managers;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using Facebook.MiniJSON;

using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards;

using Assets.Scripts.Windows.Tutorial;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Utils.Firebase;

namespace Assets.Scripts.Windows
{
    public class DailyRewardsController : PuppetBaseWindowController
    {
        [Space(10)]
        public RectTransform DailyRewardsRootTransform;

        public ScrollRect Scroller;
        /// <summary>
        /// Day 30 has its own assigned item rather than a pooled prefab instance; RefreshRewards
        /// only sets up its state.
        /// </summary>
        public DailyRewardItemController ThirtiethDayRewardItem;

        /// <summary>
        /// Pools for days 1–29: days 7, 14, 21 and 28 use the special prefab (4 slots) and the
        /// other 25 use the normal prefab, so both sizes match the loop in RefreshRewards exactly.
        /// </summary>
        private DailyRewardItemController[] NormalDayRewardItems = new DailyRewardItemController[25];
        private DailyRewardItemController[] SeventhDayRewardItems = new DailyRewardItemController[4];

        public GameObject RewardNormalPrefab;
        public GameObject RewardSpecialPrefab;
        [Space(10)]
        public RectTransform TodayRectTransform;
        [Space(10)]
        public GameObject TimerGameObject;

        public TextMeshProUGUI TimerText;
        [Space(10)]
        public Button CloseButton;
        public Button ClaimButton;
        public Button VideoButton;
        public CurrencyDisplay DoubleValue;

        public float ShowClaimDelay = 3f;
        public float ShowVideoDelay = 0.5f;

        public GameObject LoadingPopUp;

        /// <summary>
        /// False until the first ScrollToPos run, which starts from a fixed offset; later runs
        /// start from the current scroll position.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Zero-based index of the day shown as today.
        /// </summary>
        private int _currentDayIndex;
        /// <summary>
        /// Placement ID passed when showing the video and matched again in OnVideoCompleted, so
        /// completions for other placements are ignored.
        /// </summary>
        private const string DailyRewardVideoID = "DailyRewardDouble";

        protected void OnEnable()
        {
            VideoButton.onClick.AddListener(OnVideoClicked);

            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);

            DailyRewardsMgr.OnClaimStateChangeSignal.AddListener(OnClaimableStateChanged);
            DailyRewardsMgr.DailyTimer.SignalOnTimeChange.AddListener(OnTimeChange);

            // Chest rewards are claimed through ClaimButton; other rewards are claimed when the
            // close button is pressed, and because OnClaimClicked is added before OnCloseClicked,
            // the claim runs before the window closes.
            if (DailyRewardsMgr.CurrentRewardIsChest)
            {
                ClaimButton.onClick.AddListener(OnClaimClicked);
            }
            else
            {
                CloseButton.onClick.AddListener(OnClaimClicked);
            }

            CloseButton.onClick.AddListener(OnCloseClicked);
            // The countdown is shown only while nothing is claimable.
            TimerGameObject.SetActive(!DailyRewardsMgr.Claimable);
        }


        protected void OnDisable()
        {
            VideoButton.onClick.RemoveListener(OnVideoClicked);

            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);

            if (DailyRewardsMgr != null)
            {
                DailyRewardsMgr.OnClaimStateChangeSignal.RemoveListener(OnClaimableStateChanged);
                DailyRewardsMgr.DailyTimer.SignalOnTimeChange.RemoveListener(OnTimeChange);


            }

            // Claim listeners are removed from both buttons, since which one received it depended
            // on the reward type at enable time; removing a listener that was never added does
            // nothing.
            ClaimButton.onClick.RemoveListener(OnClaimClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
            CloseButton.onClick.RemoveListener(OnClaimClicked);
        }

        protected void Start()
        {
        }

        internal protected override void PrepareToOpenWindow(object context)
        {
            // Scrolling and both buttons stay off while the window opens; OnWindowOpened turns
            // them back on.
            Scroller.enabled = false;
            RefreshRewards();
            ClaimButton.gameObject.SetActive(false);
            VideoButton.gameObject.SetActive(false);
        }

        internal protected override void OnWindowOpened()
        {
            bool notChest = !DailyRewardsMgr.CurrentRewardIsChest;
            Scroller.enabled = true;

            // This branch runs when the reward is not a chest. It offers the
            // video with twice the reward's value.
            if (notChest)
            {
                StartCoroutine(ShowDelayedButton(VideoButton.gameObject, ShowVideoDelay));
                // The bounds check skips the doubled preview when the rewards array is missing or
                // the index falls outside it.
                if (DailyRewardsMgr.DailyRewards != null && _currentDayIndex >= 0 && _currentDayIndex < DailyRewardsMgr.DailyRewards.Length)
                {
                    var reward = DailyRewardsMgr.DailyRewards[_currentDayIndex];
                    if (DoubleValue)
                    {
                        // The label by the video button shows twice today's amount, e.g. a reward
                        // of 50 displays as 100.
                        DoubleValue.SetCurrency(reward.ID, 2 * reward.Value);
                    }
                }
            }
            else
            {
                StartCoroutine(ShowDelayedButton(ClaimButton.gameObject, ShowClaimDelay));
            }
        }


        public IEnumerator ShowDelayedButton(GameObject button, float delay)
        {
            // Real-time wait, so the delay still elapses when the time scale is zero.
            yield return new WaitForSecondsRealtime(delay);
            button.SetActive(true);
            // Final visibility follows Claimable, so the button stays hidden if the reward is no
            // longer claimable when the delay ends.
            button.gameObject.SetActive(DailyRewardsMgr.Claimable);
        }

        public void RefreshRewards()
        {
            // When claimable, today is the next unclaimed index; otherwise it is the last claimed
            // one. E.g. DailyRewardIndex 5 makes day 6 claimable, or shows day 5 as claimed when
            // nothing is claimable.
            _currentDayIndex = DailyRewardsMgr.Claimable ? GlobalData.ApplicationData.DailyRewardIndex : GlobalData.ApplicationData.DailyRewardIndex - 1;

            int normalDayIter = 0;
            int specialDayIter = 0;

            DailyRewardItemController today = null;

            // Days 1–29 go into the scrolled grid; day 30 is handled after the loop by its own
            // item.
            for (int i = 0; i < 29; i++)
            {
                int dayIndex = i;
                CurrencyAmount reward = DailyRewardsMgr.DailyRewards[dayIndex];

                DailyRewardItemController item;

                // Every seventh day (indices 6, 13, 20, 27) uses the special prefab.
                if ((dayIndex + 1) % 7 == 0)
                {
                    // An item is created only on the first refresh for a slot and reused
                    // afterwards, so the root's children keep their creation order.
                    if (SeventhDayRewardItems.Length <= specialDayIter || SeventhDayRewardItems[specialDayIter] == null)
                    {
                        item = Instantiate(RewardSpecialPrefab, DailyRewardsRootTransform).GetComponent<DailyRewardItemController>();

                        SeventhDayRewardItems[specialDayIter] = item;
                    }
                    else
                    {
                        item = SeventhDayRewardItems[specialDayIter];
                    }

                    specialDayIter++;
                }
                else
                {
                    if (NormalDayRewardItems.Length <= normalDayIter || NormalDayRewardItems[normalDayIter] == null)
                    {
                        item = Instantiate(RewardNormalPrefab, DailyRewardsRootTransform).GetComponent<DailyRewardItemController>();

                        NormalDayRewardItems[normalDayIter] = item;
                    }
                    else
                    {
                        item = NormalDayRewardItems[normalDayIter];
                    }

                    normalDayIter++;
                }


                // Days before today are claimed and days after are locked; the day number passed
                // in is one-based.
                if (dayIndex < _currentDayIndex)
                {
                    item.SetupReward(DailyRewardItemController.State.Claimed, reward, dayIndex + 1);
                }
                else if (dayIndex == _currentDayIndex)
                {
                    if (DailyRewardsMgr.Claimable)
                    {
                        item.SetupReward(DailyRewardItemController.State.Claimable, reward, dayIndex + 1);
                    }
                    else
                    {
                        item.SetupReward(DailyRewardItemController.State.Claimed, reward, dayIndex + 1);
                    }
                    // Kept so the today marker can be attached to it.
                    today = item;
                }
                else
                {
                    item.SetupReward(DailyRewardItemController.State.Disabled, reward, dayIndex + 1);
                }
            }

            // Day 30 becomes today only once the index reaches 29.
            if (_currentDayIndex < 29)
            {
                ThirtiethDayRewardItem.SetupReward(DailyRewardItemController.State.Disabled, DailyRewardsMgr.DailyRewards[29], 30);
            }
            else
            {
                if (DailyRewardsMgr.Claimable)
                {
                    ThirtiethDayRewardItem.SetupReward(DailyRewardItemController.State.Claimable, DailyRewardsMgr.DailyRewards[29], 30);
                }
                else
                {
                    ThirtiethDayRewardItem.SetupReward(DailyRewardItemController.State.Claimed, DailyRewardsMgr.DailyRewards[29], 30);
                }

                today = ThirtiethDayRewardItem;
            }


            // The layout is rebuilt at once so the positions read by the today marker and
            // ScrollToPos are current this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(DailyRewardsRootTransform);

            if (TodayRectTransform != null)
            {
                if (today != null)
                {
                    TodayRectTransform.gameObject.SetActive(true);
                    // The marker is reparented to today's item keeping its world position, then
                    // centred horizontally on it; it is hidden when no day is today.
                    TodayRectTransform.SetParent(today.transform, true);
                    TodayRectTransform.anchoredPosition = TodayRectTransform.anchoredPosition.WithX(0);
                }
                else
                {
                    TodayRectTransform.gameObject.SetActive(false);
                }
            }

            ClaimButton.gameObject.SetActive(DailyRewardsMgr.Claimable);
            VideoButton.gameObject.SetActive(DailyRewardsMgr.Claimable);

            // Each refresh restarts the scroll animation toward today.
            StartCoroutine(ScrollToPos());
        }

        /// <summary>
        /// Redraws the grid and toggles the countdown whenever claimability changes.
        /// </summary>
        private void OnClaimableStateChanged(bool claimable)
        {
            RefreshRewards();
            TimerGameObject.SetActive(!claimable);
        }
        private void OnTimeChange(double remainingTime)
        {
            if (TimerText != null)
            {
                TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            }
        }

        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Chest claims show the loading overlay first; false marks this as the plain,
            // non-video claim.
            if (DailyRewardsMgr.CurrentRewardIsChest)
            {
                OnChestClaimed();
            }

            DailyRewardsMgr.ClaimReward(false);
        }

        private void OnCloseClicked()
        {
            CloseWindow();
        }
        private void OnChestClaimed()
        {
            if (LoadingPopUp != null)
            {
                LoadingPopUp.SetActive(true);
            }
        }
        protected internal override void OnWindowClosed()
        {
            base.OnWindowClosed();
            // The loading overlay is cleared on close so it is not still showing on the next open.
            if(LoadingPopUp != null)
            {
                LoadingPopUp.SetActive(false);
            }
        }
        public override void OnBackKeyPress(out bool stopPropagation)
        {
            // With back-press closing enabled, back also claims today's reward before the base
            // class handles the key.
            if (CloseWindowOnBackPress)
            {
                OnClaimClicked();
            }
            base.OnBackKeyPress(out stopPropagation);
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Nothing happens when no video is ready.
            if (Singleton<MobileManager>.Instance.IsRewardedVideoReady)
            {
                // Called before the video is shown, so the next unpause does not trigger a resync.
                Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();

                if (Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(DailyRewardVideoID))
                {
                }
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Only a completed video at this window's placement grants the claim; skipped videos
            // and other placements are ignored.
            if(locationID == DailyRewardVideoID && completed)
            {
                if (DailyRewardsMgr.CurrentRewardIsChest)
                {
                    OnChestClaimed();
                }
                // true marks the video claim, unlike the false passed by OnClaimClicked; the video
                // use is then logged.
                DailyRewardsMgr.ClaimReward(true);
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
            }
        }

        private IEnumerator ScrollToPos()
        {
            float distance = 500f;
            float duration = 1.8f;
            // The scroll range is the content height minus the viewport height.
            float scrollHeight = DailyRewardsRootTransform.rect.height - Scroller.GetComponent<RectTransform>().rect.height;
            // Clamped so an index at or past the child count targets the last child.
            int targetIndex = Mathf.Clamp(_currentDayIndex, 0, DailyRewardsRootTransform.childCount - 1);
            RectTransform targetItem = (RectTransform)DailyRewardsRootTransform.GetChild(targetIndex);
            // The item's downward offset plus half its height gives the content offset that
            // reaches its middle, clamped to 0..scrollHeight.
            float targetPos = Mathf.Clamp(-targetItem.anchoredPosition.y - targetItem.rect.height / 2, 0, scrollHeight);

            float startPos;
            if (!_initialized)
            {
                // The first run starts 500 units away from the target so the list visibly slides
                // into place.
                startPos = (targetPos <= -distance) ? (targetPos + distance) : (targetPos - distance);
                _initialized = true;
            }
            else
            {
                // Later runs continue from wherever the list currently is.
                startPos = DailyRewardsRootTransform.anchoredPosition.y;
            }

            float t = 0;
            // Eases out over 1.8 s of unscaled time with progress 1-(1-t)^2, so at t = 0.5 the
            // list has covered 75% of the distance.
            while (t < 1)
            {
                float oneMinus = 1 - t;
                DailyRewardsRootTransform.anchoredPosition =
                    DailyRewardsRootTransform.anchoredPosition.WithY(
                        Mathf.Lerp(startPos, targetPos, 1 - oneMinus * oneMinus));

                yield return null;

                t += Time.unscaledDeltaTime / duration;
            }

            // Snaps to the exact target, since the last loop step can stop short of it.
            DailyRewardsRootTransform.anchoredPosition = DailyRewardsRootTransform.anchoredPosition.WithY(targetPos);
        }
    }
}
