using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Managers;
using Assets.Scripts.Windows;
using DorlaVia.Unlockables.Achievements;
using DorlaVia.Utils;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Access point to the game's managers, set in the managers scene.
    /// </summary>
    public class Game : Singleton<Game>
    {
        public ScreenManager ScreenManager;
        public WindowManager WindowManager;
        public AchievementsManager AchievementsManager;
        public DailyRewardsManager DailyRewardsManager;

        public static ScreenManager ScreenMgr
        {
            get { return Instance.ScreenManager; }
        }

        public static WindowManager WindowMgr
        {
            get { return Instance.WindowManager; }
        }

        public static AchievementsManager AchievementsMgr
        {
            get { return Instance.AchievementsManager; }
        }

        /// <summary>
        /// Null once the game's managers are gone.
        /// </summary>
        public static DailyRewardsManager DailyRewardsMgr
        {
            get { return Instance != null ? Instance.DailyRewardsManager : null; }
        }

        /// <summary>
        /// Opens the shop on a tab, on top of a window or of the screen.
        /// </summary>
        public static class WindowExt
        {
            public static void ShowShop(NewShopWindowController.Tab tab)
            {
                ShowShop(null, tab);
            }

            public static void ShowShop(WindowDetail parent, NewShopWindowController.Tab tab)
            {
                WindowMgr.OpenWindow(WindowID.ShopWindow, parent, tab);
            }
        }
    }
}
