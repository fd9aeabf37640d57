using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Window;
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

        public static ScreenManager ScreenMgr
        {
            get { return Instance.ScreenManager; }
        }

        public static WindowManager WindowMgr
        {
            get { return Instance.WindowManager; }
        }
    }
}
