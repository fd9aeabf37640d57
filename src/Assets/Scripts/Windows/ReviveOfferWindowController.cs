/*
 * Turns one rewarded video into a revive result on a shared ReviveOfferInfo. PrepareToOpenWindow
 * resets the info to Declined. While the window object is enabled, it listens to both buttons and
 * to MobileManager's video signal. Both closing paths pass the same info object back to the
 * caller.
 */
using Assets.Scripts.Mobile;
using DorlaVia.Utils;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Offers to revive after a lost match for a rewarded video. The ReviveOfferInfo given as
    /// context goes back to the caller in CloseWindow, with Revived once the video was watched.
    /// </summary>
    public class ReviveOfferWindowController : Extensions.PuppetBaseWindowController
    {
        public enum ReviveOfferResult
        {
            Declined,
            Revived
        }

        public class ReviveOfferInfo
        {
            public ReviveOfferResult Result;
        }

        public Button VideoButton;
        public Button CloseButton;

        private static string ReviveVideoID = "reviveOfferVideo";

        private ReviveOfferInfo _info;

        protected internal override void PrepareToOpenWindow(object context)
        {
            // A context of another type, or null, gets a fresh info object. A reused one is reset,
            // so an earlier Revived never carries over.
            _info = context as ReviveOfferInfo ?? new ReviveOfferInfo();
            _info.Result = ReviveOfferResult.Declined;
        }

        private void OnEnable()
        {
            // Handlers are added here and removed in OnDisable, so reopening the window doesn't
            // stack them.
            VideoButton.onClick.AddListener(OnVideoClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
            // The listener is removed only while a MobileManager instance still exists.
            if (Singleton<MobileManager>.Instance != null)
            {
                Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
            }
        }

        private void OnVideoClicked()
        {
            Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(ReviveVideoID);
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Only a completed video for this window's location ID counts; an unfinished one
            // leaves the window open and the result at Declined.
            if (locationID == ReviveVideoID && completed)
            {
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }
        }

        private void OnCloseClicked()
        {
            CloseWindow(_info);
        }
    }
}
