using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;

namespace Assets.Scripts.Mobile
{
    public static class RateAppUtils
    {
        /// <summary>
        /// The player is asked to rate the app once, after this many multiplayer wins.
        /// </summary>
        public static int WinsBeforeAsking = 5;

        /// <summary>
        /// Opens the rate-app window when the player has just reached WinsBeforeAsking wins.
        /// </summary>
        public static bool OpenWindowIfAppropriate()
        {
            if (GlobalData.StatsData.MatchesWonMultiplayer != WinsBeforeAsking || WindowManager.Instance == null)
                return false;

            return WindowManager.Instance.OpenWindow(WindowID.RateAppWindow) != null;
        }
    }
}
