namespace Assets.Scripts.Utils.Analytics
{
    /// <summary>
    /// Reports the steps of a new player's first session to analytics.
    /// </summary>
    public static class OnboardingAnalytics
    {
        public static void OnGlobalDataLoaded()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_global_data_loaded");
        }
    }
}
