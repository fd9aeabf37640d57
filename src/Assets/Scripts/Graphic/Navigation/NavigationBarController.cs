using Assets.Scripts.Core.View.Screen;
using UnityEngine;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Graphic.Navigation
{
    /// <summary>
    /// The bar of buttons that leads between the main screens.
    /// </summary>
    public class NavigationBarController : MonoBehaviour
    {
        /// <summary>
        /// The tutorial's tap on the home button: back to the main screen.
        /// </summary>
        public void TutorialOnHomeClicked()
        {
            ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
        }
    }
}
