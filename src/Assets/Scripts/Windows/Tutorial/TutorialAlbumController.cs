using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.AlbumScreen;
using UnityEngine;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Windows.Tutorial
{
    /// <summary>
    /// Runs the album tutorial: on the album screen it points at the team's attacker (the
    /// screen's Tutorial1), and in the upgrade window opened from the album it points at the
    /// upgrade button (the screen's Tutorial2). A tap on the pointed object closes the tutorial
    /// window, whose callback does what the tap stands for.
    /// </summary>
    public class TutorialAlbumController : MonoBehaviour
    {
        /// <summary>
        /// Shown until AlbumTutorial2Played, once the attacker can be upgraded.
        /// </summary>
        public void InitializeTutorial(AlbumScreenController album)
        {
            var attackerSlot = album.TeamController.AttackerSlot;
            if (album.Tutorial1 == null || GlobalData.HintsData.AlbumTutorial2Played || !attackerSlot.Occupied || !attackerSlot.AttachedCard.ReadyToUpgrade)
            {
                return;
            }

            OpenTutorial(album.Tutorial1, attackerSlot.AttachedCard.gameObject, null, album, album.TutorialAlbumBtnWindowCallback);
        }

        /// <summary>
        /// Shown after the album step until AlbumTutorial3Played, while the upgrade can be done.
        /// </summary>
        public void InitializeTutorial(UpgradeCardController window)
        {
            var album = ScreenMgr.ActiveSceneController as AlbumScreenController;
            var hints = GlobalData.HintsData;
            if (album == null || album.Tutorial2 == null || !hints.AlbumTutorial2Played || hints.AlbumTutorial3Played ||
                !window.Upgradebutton.gameObject.activeInHierarchy || !window.Upgradebutton.interactable)
            {
                return;
            }

            OpenTutorial(album.Tutorial2, window.Upgradebutton.gameObject, window.GetOpenedWindowDetail(), window, window.TutorialAlbumBtnWindowCallback);
        }

        private static void OpenTutorial(TutorialTask task, GameObject target, WindowDetail parent, Object parentController,
            System.Action<WindowDetail, object> onTapped)
        {
            var list = new List<GameObject> { target };
            WindowManager.Instance.OpenWindow(WindowID.TutorialMainWindow, parent,
                new TutorialContext(task, TutorialMainWindow.GetObjectTransforms(list), parentController, true), onTapped);
        }
    }
}
