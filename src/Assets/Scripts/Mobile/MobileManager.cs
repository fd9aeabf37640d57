using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine.Advertisements;

namespace Assets.Scripts.Mobile
{
    /// <summary>
    /// Shows the game's ads: interstitials between matches and rewarded videos, whose end is
    /// signalled with the location that asked for them.
    /// </summary>
    public class MobileManager : Singleton<MobileManager>
    {
        public string InterstitialPlacement = "video";
        public string RewardedVideoPlacement = "rewardedVideo";

        /// <summary>
        /// Interstitials start once more matches than this have been played.
        /// </summary>
        public int MatchesPlayedForInterstitial = 3;

        /// <summary>
        /// The asking location and whether the video was watched to its end.
        /// </summary>
        public Signal<string, bool> OnRewardedVideoCompletedSignal = new Signal<string, bool>();

        public bool IsRewardedVideoReady
        {
            get { return Advertisement.IsReady(RewardedVideoPlacement); }
        }

        public bool ShowInterstitialIfReady(string sourceForAnalytics)
        {
            if (!Advertisement.IsReady(InterstitialPlacement))
                return false;

            UnityEngine.Debug.Log("MobileManager: interstitial for " + sourceForAnalytics);
            Advertisement.Show(InterstitialPlacement, null);
            return true;
        }

        public bool ShowRewardedVideoIfReady(string locationID)
        {
            if (!IsRewardedVideoReady)
                return false;

            Advertisement.Show(RewardedVideoPlacement, new ShowOptions
            {
                resultCallback = result => OnRewardedVideoCompletedSignal.Dispatch(locationID, result == ShowResult.Finished)
            });
            return true;
        }
    }
}
