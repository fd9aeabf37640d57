/*
 * String IDs of the game's screens, compared with ScreenManager.CurrentScreenID; being static and
 * not readonly, any code can reassign them.
 */
namespace Assets.Scripts.Core.View.Screen
{
    public class ScreenIDs
    {
        public static string MENU_SCREEN = "Menu";
        public static string LEVEL_SCREEN = "Level";
        public static string MAIN_SCREEN = "Main";
        public static string ALBUM_SCREEN = "Album";
        public static string STADIUM_SCREEN = "Stadium";
        public static string REWARDS_SCREEN = "Rewards";
        public static string CHAMPIONSHIP_SCREEN = "Tournament";
        public static string CAMPAIGN_SCREEN = "Campaign";
        public static string CAMPAIGN_DISABLE_SCREEN = "CampaignDisable";
        public static string FRIENDS_SCREEN = "Friends";

    }
}
