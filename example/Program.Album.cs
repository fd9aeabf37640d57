/*
 * Drives the album scenario by stepping the engine's frames: it taps UI buttons, waits a set
 * number of frames or until a condition holds, and logs what the screens and windows show. Album
 * reads the team slot's card, opens its upgrade window, and logs that window through
 * LogUpgradeWindow before and after an upgrade prompted by the tutorial. It then tries Evolve,
 * closes every window and checks the settings' sound button. Two steps are shared. TapTutorial
 * taps the tutorial's hole only when the tutorial window has focus. CloseTop sends the back key
 * and waits 20 frames, so focus has settled before the next read.
 */
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// --album: taps the main screen's Album button; on the album, the tutorial's target and the
        /// attacker's Upgrade (or the attacker and its info button), then in the upgrade window
        /// Upgrade where the tutorial points at it, and Evolve; each window's displays are logged
        /// with the card the album gives them, then closed with the back key. Back on the main
        /// screen, the back key opens the settings, whose sound toggle is tapped twice.
        /// </summary>
        private static void Album()
        {
            // Sixty frames let the main screen finish starting before its Album button is looked
            // up by name.
            Engine.RunFrames(60);
            GameObject.Find(ScreenIDs.ALBUM_SCREEN).GetComponent<Button>().Click();
            // Waits up to 300 frames for the screen manager to report the album, then 30 more so
            // the controller has its team slots before it is cast and read.
            Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 300);
            Engine.RunFrames(30);
            var album = (AlbumScreenController)Game.ScreenMgr.ActiveSceneController;
            var attacker = album.TeamController.AttackerSlot;
            var icon = attacker.GetComponentInChildren<CardIconDisplay>();
            // The icon is filled by hand from the cached card: its ID plus the level from its
            // saved data, so LevelText shows that level when logged.
            icon.Initialize(attacker.AttachedCard.LinkedCardID, Card.GetCachedCard(attacker.AttachedCard.LinkedCardID).Data.Level);
            // Art reduces each sprite to whether one is set, so the log records which displays got
            // art rather than which art.
            Debug.Log("Album: attacker " + attacker.AttachedCard.LinkedCardID + ", level " + icon.LevelText.text + ", head " + Art(icon.HeadIcon.sprite)
                + ", card avatar " + Art(attacker.AttachedCard.View.AvatarController.ImageView.Head.sprite) + ", class icon " + Art(attacker.AttachedCard.View.ClassImage.sprite)
                + ", name colour " + Assets.Scripts.Objects.LeveledCards.LeveledCardPresets.Instance.GetBackgroundColor(Card.GetCachedCard(attacker.AttachedCard.LinkedCardID).Definition.RarityTag));

            // Read before any tap, because the upgrade below can change it; it is used only to
            // explain in the log why no tutorial step was shown.
            var ready = attacker.AttachedCard.ReadyToUpgrade;
            // When the tutorial points at the card, its hole is tapped and the card's own Upgrade
            // button opens the upgrade window; otherwise the card is selected and its info button
            // opens that window instead.
            if (TapTutorial("Album tutorial"))
                attacker.AttachedCard.View.UpgradeButton.Click();
            else
            {
                Debug.Log("Album tutorial: " + (ready ? "not shown" : "waits until the attacker can be upgraded"));
                attacker.AttachedCard.View.Button.Click();
                attacker.AttachedCard.View.InfoButton.Click();
            }
            Engine.RunFrames(10);
            // The focused window is the top one; the as-cast gives null when another window or
            // none has focus, and then the scenario stops here.
            var upgrade = Game.WindowMgr.FocusWindowDetail != null ? Game.WindowMgr.FocusWindowDetail.WindowController as UpgradeCardController : null;
            if (upgrade == null)
            {
                Debug.Log("Album: the upgrade window did not open");
                return;
            }
            LogUpgradeWindow(upgrade);
            // A second tutorial step points at the window's Upgrade. Once it is tapped, the level
            // is read again from the card cache. CloseTop dismisses what took focus, and 300
            // frames pass before the same window is logged again.
            if (TapTutorial("Album tutorial, upgrade"))
            {
                Engine.RunFrames(10);
                Debug.Log("Album: upgraded to level " + Card.GetCachedCard(upgrade.CardID).Data.Level);
                CloseTop();
                Engine.RunFrames(300);
                LogUpgradeWindow(upgrade);
            }
            // Click's result tells whether the button took the tap, which the log reads as Evolve
            // being offered or not.
            Debug.Log("Album: Evolve " + (upgrade.EvolveButton.Click() ? "tapped" : "not offered"));
            Engine.RunFrames(10);
            // Only when the evolve window took focus: the lab display is pointed at the evolution
            // card, so GetCurrentCardId reports the card it evolves into.
            if (Game.WindowMgr.FocusWindowDetail.WindowController is EvolvePlayerWindowController evolve)
            {
                var lab = evolve.GetComponentInChildren<LabCardDisplay>();
                lab.DisplayCard(evolve.CardControllerEvolution.LinkedCardID);
                Debug.Log("Evolve window: " + evolve.CardControllerOrigin.LinkedCardID + " at level " + evolve.LevelOrigin.text + " into " + lab.GetCurrentCardId()
                    + (evolve.EvolveButton.Click() ? ", evolved" : ", Evolve shows from level 5 (locked)"));
            }
            // Closes the remaining windows one back key per pass until none has focus.
            while (Game.WindowMgr.FocusWindowDetail != null)
                CloseTop();

            // Back to the main screen, whose back key opens the settings with the sound toggle.
            CloseTop();
            // With no window left, the back key above leaves the album; this waits up to 300
            // frames for the main screen.
            Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 300);
            // On the main screen with no window open, the back key opens the settings, so the
            // focused window afterwards is the settings window, searched by child name.
            CloseTop();
            var sound = Game.WindowMgr.FocusWindowDetail.WindowController.transform.Find("SoundButton");
            // Each pass logs both labels before tapping, so every line shows the state the tap
            // starts from.
            for (int tap = 0; tap < 3; tap++)
            {
                Debug.Log("Settings: " + sound.Find("TextMusic").GetComponent<TextMeshProUGUI>().text + ", " + sound.Find("TextSound").GetComponent<TextMeshProUGUI>().text);
                sound.GetComponent<Button>().Click();
            }
            // The last back key closes the settings window.
            CloseTop();
        }

        /// <summary>
        /// Refreshes the card display and ability icon from the cached card first, so the logged
        /// values match the card's current level. The detail panel's texts are read afterwards.
        /// Abilities list only the passive and active displays whose objects are active, by their
        /// localization terms.
        /// </summary>
        private static void LogUpgradeWindow(UpgradeCardController window)
        {
            var detail = window.CardDetail;
            var card = Card.GetCachedCard(window.CardID);
            window.GetComponentInChildren<CardDisplay>().DisplayCard(window.CardID);
            var abilityIcon = window.GetComponentInChildren<AbilityIconShow>(true);
            abilityIcon.Show(card);
            Debug.Log("Upgrade window: card " + detail.DisplayedCard.LinkedCardID + (detail.DisplayedCard.gameObject.activeInHierarchy ? " shown" : " hidden")
                + ", level " + detail.LevelText.text + ", health " + detail.Health.ValueText.text + ", attack " + detail.Attack.ValueText.text
                + ", armor " + detail.Armor.ValueText.text + ", initiative " + detail.Initiative.ValueText.text
                + ", abilities " + string.Join(" ", new[] { window.PasiveAbility, window.ActiveAbility }.Where(a => a.gameObject.activeSelf).Select(a => a.Name.Term))
                + ", ability icon " + (abilityIcon.Icon.gameObject.activeSelf ? Art(abilityIcon.Icon.sprite) : "none"));
        }

        private static string Art(Sprite sprite)
        {
            return sprite != null ? "blank art" : "none";
        }

        /// <summary>Taps the tutorial's hole when the tutorial window is on top.</summary>
        private static bool TapTutorial(string what)
        {
            // The tutorial counts only when its window has focus; a false Click also means no tap,
            // and the caller then takes its other path.
            var tutorial = Game.WindowMgr.FocusWindowDetail != null ? Game.WindowMgr.FocusWindowDetail.WindowController as TutorialMainWindow : null;
            if (tutorial == null || !tutorial.TutorialHole.Click())
                return false;
            Debug.Log(what + ": " + tutorial.TaskText.Term + " tapped");
            return true;
        }

        private static void CloseTop()
        {
            // The released Escape key acts as the back key; the 20 frames give the window manager
            // time to close the top window or switch screens.
            Input.ReleaseKey(KeyCode.Escape);
            Engine.RunFrames(20);
        }
    }
}
