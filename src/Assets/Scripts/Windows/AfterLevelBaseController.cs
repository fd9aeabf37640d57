/*
 * Base for after-level windows that may show an interstitial ad after a victory, once enough
 * matches have been played and no skip is pending.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Mobile;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Unlockables.Requirements;
using DorlaVia.Utils;

namespace Assets.Scripts.Windows
{
    public abstract class AfterLevelBaseController : PuppetBaseWindowController
    {
        protected MatchManager.Result _result;

        protected void ShowAd()
        {
            //при некоторых условиях показываем рекламу
            if (StatsData.MatchesPlayedTotal > MobileManager.Instance.MatchesPlayedForInterstitial)
                ShowInterstitialIfNotSkipping("AfterLevel");
        }

        protected bool ShowInterstitialIfNotSkipping(string sourceForAnalytics)
        {
            // Calls that fail this check, defeats included, decrement the counter, and a shown ad
            // resets it to MaxSkippedAds. With a maximum of 2, the next two calls are skipped and
            // a victory on the third can show an ad again.
            if (ApplicationDataTemporary.SkipAd <= 0 && _result == MatchManager.Result.Victory)
            {
                bool shown = MobileManager.Instance.ShowInterstitialIfReady(sourceForAnalytics);
                if (shown)
                    ApplicationDataTemporary.SkipAd = ApplicationDataLoaded.MaxSkippedAds;
                return shown;
            }
            ApplicationDataTemporary.SkipAd--;
            return false;
        }
    }
}
