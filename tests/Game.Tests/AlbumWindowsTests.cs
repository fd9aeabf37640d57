/*
 * Drives the album screen and its windows through the simulated engine, and checks what the player
 * sees and gets. It covers the album tutorial's two steps ending in an upgrade, the upgrade and
 * evolve windows for a team card, the level-up window's delayed rewards, labels, colours and
 * avatar sprites read from the presets, and an open-window button's close event. Each test opens
 * its screen, clicks real buttons, then advances frames until the awaited window or state appears,
 * so the asserts depend on the order in which the engine runs frames. Several tests also check
 * that no log line mentions PiggyBankManager during the flow.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.WebGL;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using Example;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>The album's windows, the level-up window, labels and colours, window buttons' close events and the WebGL bridge (issue 22).</summary>
    public class AlbumWindowsTests : AlbumTest
    {
        /// <summary>The album, settled for its tutorial.</summary>
        private static AlbumScreenController OpenAlbum(long coins)
        {
            // The empty card array opens the album with no extra cards, and the thirty frames let
            // the tutorial window take focus before the caller reads it.
            var album = OpenAlbum(coins, new CardID[0]);
            Engine.RunFrames(30);
            return album;
        }

        [Fact]
        public void AlbumTutorialPointsAtTheAttackerThenAtUpgradeWhichUpgrades()
        {
            var album = OpenAlbum(5);
            // The tutorial window takes focus by itself when the album opens, so this cast fails
            // if any other window is in front.
            var tutorial = (TutorialMainWindow)WindowMgr.FocusWindowDetail.WindowController;
            Assert.Equal("Tutorial/AlbumUpgradeCard", tutorial.TaskText.Term);
            // The tutorial hole's click reaches the highlighted team card, and that card's own
            // upgrade button is then clicked to move the tutorial on.
            Assert.True(tutorial.TutorialHole.Click());
            Assert.True(album.TeamController.AttackerSlot.AttachedCard.View.UpgradeButton.Click());
            // The second tutorial window appears only after some frames, so the test waits up to
            // 30 of them for it to be focused again.
            Assert.True(Engine.RunUntil(() => WindowMgr.FocusWindowDetail != null && WindowMgr.FocusWindowDetail.WindowController is TutorialMainWindow, 30));
            tutorial = (TutorialMainWindow)WindowMgr.FocusWindowDetail.WindowController;
            Assert.Equal("Tutorial/AlbumUpgrade", tutorial.TaskText.Term);
            Assert.True(tutorial.TutorialHole.Click());
            // Clicking the second hole performs the upgrade: the cached starter card goes from
            // level 1 to 2, and the third album tutorial is flagged as played so it does not run
            // again.
            Assert.Equal(2, Card.GetCachedCard(CardID.Barnetta).Data.Level);
            Assert.True(GlobalData.HintsData.AlbumTutorial3Played);
            // Once the tutorial ends, the piggy bank button must be back under the object named
            // Foreground.
            Assert.Equal("Foreground", Object.FindObjectOfType<PiggyBankButton>().transform.parent.name);
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("PiggyBankManager"));
        }

        [Fact]
        public void UpgradeWindowShowsATeamCardWithItsStatsAndAbilityAndEvolveBelowLevelFiveStaysLocked()
        {
            // Both album tutorials are marked as played, so no tutorial window takes focus and the
            // card buttons can be reached directly.
            GlobalData.HintsData.AlbumTutorial2Played = GlobalData.HintsData.AlbumTutorial3Played = true;
            var album = OpenAlbum(0);
            PlayfabManager.Instance.Player.XP = 200;
            var defender = album.TeamController.DefenderSlot.AttachedCard;
            // The card is selected first, and then its info button opens the upgrade window for
            // it.
            Assert.True(defender.View.Button.Click());
            Assert.True(defender.View.InfoButton.Click());
            var upgrade = (UpgradeCardController)WindowMgr.FocusWindowDetail.WindowController;
            Assert.True(upgrade.CardDetail.DisplayedCard.gameObject.activeInHierarchy);
            Assert.Equal(CardID.Horvath, upgrade.CardDetail.DisplayedCard.LinkedCardID);
            // 60 health and 6 attack are the stats that the card detail shows for this level-one
            // card.
            Assert.Equal("60", upgrade.CardDetail.Health.ValueText.text);
            Assert.Equal("6", upgrade.CardDetail.Attack.ValueText.text);
            // Only one of the two ability views is active, and whichever one shows must name the
            // defense ability.
            Assert.Equal("Abilities/Defense", upgrade.ActiveAbility.gameObject.activeSelf ? upgrade.ActiveAbility.Name.Term : upgrade.PasiveAbility.Name.Term);

            Assert.True(upgrade.EvolveButton.Click());
            var evolve = (EvolvePlayerWindowController)WindowMgr.FocusWindowDetail.WindowController;
            // The evolve window refuses the click, and the card stays at level 1, because the card
            // is below level five even with 200 XP.
            Assert.False(evolve.EvolveButton.Click());
            Assert.Equal(1, Card.GetCachedCard(CardID.Horvath).Data.Level);
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("PiggyBankManager"));
        }

        [Fact]
        public void UpgradeWindowOpensOutsideTheAlbumWithoutACardControllerOrACachedCard()
        {
            // Only the managers scene is loaded, so the upgrade window opens with no album card
            // controller behind it.
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance != null && PlayfabManager.Instance.PlayfabId != null && !PlayfabManager.Instance.IsLoading, 30));
            var window = (UpgradeCardController)WindowMgr.OpenWindow(WindowID.UpgradeWindow, null, new UpgradeCardController.UpgradeCardInfoWrapper(CardID.Barnetta, false, 1)).WindowController;
            // With no album behind it, the upgrade button stays hidden.
            Assert.False(window.Upgradebutton.gameObject.activeSelf);
            // A Localize component is attached so that the reopened window has a description whose
            // term can be cleared.
            window.Description = window.gameObject.AddComponent<Localize>();
            // Reopening the window with an undefined card must leave the description's term null,
            // even though there is no cached card.
            WindowMgr.OpenWindow(WindowID.UpgradeWindow, null, new UpgradeCardController.UpgradeCardInfoWrapper(CardID.Undefined, false, 1));
            Assert.Null(window.Description.Term);
        }

        [Fact]
        public void EachLevelUpShowsItsRewardsBeforeContinueAndGrantsThem()
        {
            OpenAlbum(0);
            // Levels 2 and 3 each open their own level-up window, one after the other.
            foreach (var level in new[] { 2, 3 })
            {
                long coins = Currency.Instance.Coins;
                var window = (PlayerLevelUpWindowController)WindowMgr.OpenWindow(WindowID.PlayerLevelUpWindow, null, level).WindowController;
                // One step after opening, neither the continue button nor the first reward is
                // shown yet, and both appear only later in the window's reveal.
                Engine.Step();
                Assert.False(window.ContinueButton.gameObject.activeSelf);
                Assert.False(window.Reward1.gameObject.activeSelf);
                Assert.True(Engine.RunUntil(() => window.ContinueButton.gameObject.activeSelf, 600));
                // By the time continue shows, the level's coins have already been added.
                Assert.True(Currency.Instance.Coins > coins);
                Assert.True(window.ContinueButton.Click());
                // A few frames let the closing window leave before the next level's window opens.
                Engine.RunFrames(5);
            }
        }

        [Fact]
        public void LabelsColoursAndAvatarsComeFromTheGameData()
        {
            var album = OpenAlbum(0);
            Assert.Equal("Music on", LocalizationManager.GetTranslation("Settings/MusicOn"));
            var presets = LeveledCardPresets.Instance;
            Assert.Equal("Attacker", LocalizationManager.GetTranslation(presets.GetPlayerClassTerm(PlayerClassTag.Attacker).Term));
            // This reads the red channel of the common rarity's background colour from the
            // presets.
            Assert.Equal(0.6f, presets.GetBackgroundColor(PlayerRarityTag.Common).r);
            var card = album.TeamController.AttackerSlot.AttachedCard;
            Assert.NotNull(card.View.ClassImage.sprite);
            // The starter card's avatar in the presets must supply the very sprites that the card
            // view uses for its head and body.
            var avatar = presets.AvatarsDefinition.AvatarsForPlayers.Find(a => a.ID == CardID.Barnetta).Avatar;
            Assert.Same(avatar.HeadSprite, card.View.AvatarController.ImageView.Head.sprite);
            Assert.Same(avatar.BodySprite, card.View.AvatarController.SpriteView.Body.sprite);
            var icon = album.TeamController.AttackerSlot.GetComponentInChildren<CardIconDisplay>();
            // The icon is initialised with the same card at level 1 and must pick the same head
            // sprite; CardID.None at level 0 then hides the level text.
            icon.Initialize(card.LinkedCardID, 1);
            Assert.Same(avatar.HeadSprite, icon.HeadIcon.sprite);
            icon.Initialize(CardID.None, 0);
            Assert.False(icon.LevelText.gameObject.activeSelf);
        }

        [Fact]
        public void WindowButtonsCloseActionRunsWhenItsWindowCloses()
        {
            SceneManager.LoadSceneAsync(Scenes.Managers);
            // This test waits only for a PlayFab ID before switching to the main screen.
            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance != null && PlayfabManager.Instance.PlayfabId != null, 30));
            Assert.True(ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            Assert.True(Engine.RunUntil(() => ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 100));
            Assert.NotNull(MiniPlayManager.Instance);
            // MiniPlayManager must be parented under the Game singleton's transform.
            Assert.Same(Assets.Scripts.Core.Game.Instance.transform, MiniPlayManager.Instance.transform.parent);
            var button = GameObject.Find("ButtonMatchHistory").GetComponent<OpenWindowButton>();
            int closed = 0;
            // The listener counts each time the button's close event fires.
            button.OnCloseAction.AddListener((d, o) => closed++);
            Assert.True(button.GetComponent<UnityEngine.UI.Button>().Click());
            Assert.Equal(WindowID.MatchHistoryWindow, WindowMgr.FocusWindowDetail.WindowId);
            // The window is closed directly rather than through the button, and the button's close
            // action must still run exactly once within five frames.
            WindowMgr.FocusWindowDetail.WindowController.CloseWindow();
            Engine.RunFrames(5);
            Assert.Equal(1, closed);
        }
    }
}
