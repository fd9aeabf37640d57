/*
 * Sends a fixed-named Unity Analytics custom event, with no parameters, for each step of a new
 * player's first session.
 */
namespace Assets.Scripts
{
    /// <summary>
    /// Reports the steps of a new player's first session to analytics.
    /// </summary>
    public static class OnboardingAnalytics
    {
        public static void OnGameLoaded()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_game_loaded");
        }

        public static void OnGlobalDataLoaded()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_global_data_loaded");
        }

        public static void OnMatchStarted()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_match_started");
        }

        public static void OnNextTurnClicked()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_next_turn_clicked");
        }

        public static void OnMatchWon(bool value)
        {
            // The outcome goes into the event name, giving onboarding_match_won_true or
            // onboarding_match_won_false.
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_match_won_" + (value ? "true" : "false"));
        }

        public static void OnMatchLost()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_match_lost");
        }

        public static void OnPlayerClicked()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_player_clicked");
        }

        public static void OnUpgradeClicked()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("onboarding_upgrade_clicked");
        }
    }
}
