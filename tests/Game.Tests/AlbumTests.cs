/*
 * Drives the album screen through its buttons and windows. AlbumTest registers the scenes, waits
 * in the managers scene until a PlayFab id exists, grants cards, the defender and coins, then
 * switches to the album screen and returns its controller. Dispose deactivates any album left
 * behind before the base cleanup runs. AlbumTests presses card buttons through Press, which clicks
 * the card, then the chosen button, and returns the focused window as the expected type. The tests
 * check coins, copies, levels and XP in the cached card data and the player, which windows open
 * and in what order, and what PlayFab reports afterwards.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Windows;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>The album's tests: the scenes registered, the album's listeners gone with each test.</summary>
    public abstract class AlbumTest : EngineTest
    {
        protected AlbumTest()
        {
            Scenes.RegisterAll();
        }

        /// <summary>
        /// The album's listeners on the cards' static signals go with the screen, as when the app
        /// quits.
        /// </summary>
        public override void Dispose()
        {
            foreach (var album in Object.FindObjectsOfType<AlbumScreenController>()) album.gameObject.SetActive(false);
            base.Dispose();
        }

        /// <summary>
        /// The managers scene (signed in, the starter Barnetta as attacker with a second copy) with
        /// Horvath as defender and the other cards owned, the coins given; then the album screen.
        /// </summary>
        protected static AlbumScreenController OpenAlbum(long coins, params CardID[] alsoOwned)
        {
            // Only the request is made here; the wait below runs frames until PlayfabManager
            // exists and has a PlayFab id.
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance != null && PlayfabManager.Instance.PlayfabId != null, 30));
            // Barnetta gets one more copy and Horvath none. Later tests read Barnetta as owning 2
            // copies before any upgrade.
            var cards = new List<CardAmount> { new CardAmount(CardID.Barnetta, 1), new CardAmount(CardID.Horvath, 0) };
            foreach (var id in alsoOwned) cards.Add(new CardAmount(id, 0));
            CardUtils.UnlockAndAddCards(cards);
            // The defender is set directly in the campaign data before the album opens, so the
            // album shows Horvath in the defender slot.
            GlobalData.CampaignGlobalData.DefenderEnumID = CardID.Horvath;
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, coins) });

            Assert.True(ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN));
            Assert.True(Engine.RunUntil(() => ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 100));
            // The screen must already be current before the cast, or ActiveSceneController may
            // belong to the previous screen.
            return (AlbumScreenController)ScreenMgr.ActiveSceneController;
        }
    }

    public class AlbumTests : AlbumTest
    {
        /// <summary>The album with Kowalski and Lindqvist owned too.</summary>
        private static AlbumScreenController OpenAlbum(long coins)
        {
            return OpenAlbum(coins, CardID.Kowalski, CardID.Lindqvist);
        }

        /// <summary>Taps a card and one of its buttons; answers the window that opened, if any.</summary>
        private static T Press<T>(CardController card, System.Func<CardView, Button> button) where T : BaseWindowController
        {
            // The card has to be clicked first, apparently to reveal its buttons, and both clicks
            // must report success.
            Assert.True(card.View.Button.Click());
            Assert.True(button(card.View).Click());
            // When no window is focused this returns null. When the focused window is a different
            // type, the as cast also gives null.
            return WindowMgr.FocusWindowDetail == null ? null : WindowMgr.FocusWindowDetail.WindowController as T;
        }

        [Fact]
        public void UpgradeSpendsCoinsAndCopiesAndItsXPOpensTheLevelUpWithItsReward()
        {
            var album = OpenAlbum(5);
            PlayfabManager.Instance.Player.XP = 18;
            var card = album.TeamController.AttackerSlot.AttachedCard;
            var window = Press<UpgradeCardController>(card, v => v.UpgradeButton);
            // The upgrade from level 1 costs 5 coins, which is exactly the 5 given, so the coins
            // end at 0.
            Assert.Equal("5", window.UpdatePrice.ValueText.text);

            Assert.True(window.Upgradebutton.Click());
            var data = Card.GetCachedCard(CardID.Barnetta).Data;
            Assert.Equal(2, data.Level);
            // The 2 copies owned are all used, matching GetNeededCardsForLevelUpgrade(2) == 2 in
            // the slot table test.
            Assert.Equal(0, data.NumOfCardsOwned);
            Assert.Equal(0, Currency.Instance.Coins);
            Assert.Equal("2", card.View.LevelNumText.text);
            Assert.Equal(WindowID.PlayerUpgradeWindow, WindowMgr.FocusWindowDetail.WindowId);

            // Releasing Escape closes the upgrade window, so the level-up window that follows can
            // take focus.
            Input.ReleaseKey(KeyCode.Escape);
            Assert.True(Engine.RunUntil(() => WindowMgr.FocusWindowDetail.WindowId == WindowID.PlayerLevelUpWindow, 200));
            // The upgrade's 4 XP takes the player from 18 to 22, enough for level 2.
            Assert.Equal(22, PlayfabManager.Instance.Player.XP);
            var levelUp = (PlayerLevelUpWindowController)WindowMgr.FocusWindowDetail.WindowController;
            Assert.True(Engine.RunUntil(() => levelUp.ContinueButton.gameObject.activeSelf, 400));
            Assert.Equal("2", levelUp.newLevel.text);
            Assert.True(levelUp.newSlot.gameObject.activeSelf);
            // The level-up reward is paid on top of the 0 coins left: 100 coins and 5 diamonds.
            Assert.Equal(100, Currency.Instance.Coins);
            Assert.Equal(5, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.True(levelUp.ContinueButton.Click());
            // The upgrade window's profile only shows the new level after Continue is clicked on
            // the level-up window.
            Assert.True(Engine.RunUntil(() => window.Profile.LevelNumber.text == "2", 100));
            Assert.Equal(-1, PlayfabManager.Instance.Player.FirstUnsubscribeLevel());
        }

        [Fact]
        public void UpgradeWithTooFewCoinsOpensTheCoinShopAndChangesNothing()
        {
            // Four coins is one short of the price of 5.
            var album = OpenAlbum(4);
            var window = Press<UpgradeCardController>(album.TeamController.AttackerSlot.AttachedCard, v => v.UpgradeButton);
            Assert.True(window.Upgradebutton.Click());
            Assert.Equal(1, Card.GetCachedCard(CardID.Barnetta).Data.Level);
            Assert.Equal(2, Card.GetCachedCard(CardID.Barnetta).Data.NumOfCardsOwned);
            Assert.Equal(4, Currency.Instance.Coins);
            // Debug.Lines records the analytics call, so the coin shop opening is checked through
            // its log line.
            Assert.Contains("GameAnalytics: shop_show Coins, UpgradeWindow", Debug.Lines);
        }

        [Fact]
        public void XPWithoutItsFlyIsAddedAndAFillCutByDisablingLeavesTheLevelShown()
        {
            var album = OpenAlbum(0);
            PlayfabManager.Instance.Player.XP = 18;
            var profile = Press<UpgradeCardController>(album.TeamController.DefenderSlot.AttachedCard, v => v.InfoButton).Profile;
            // With the fly effect gone, AddXP still has to add the XP, taking the player from 18
            // to 22.
            profile.XPFly = null;
            profile.AddXP(4, Vector3.zero);
            Assert.Equal(22, PlayfabManager.Instance.Player.XP);
            profile.gameObject.SetActive(false);
            // Cycling the profile's active state interrupts any fill in progress. The level text
            // must still end at 2.
            profile.gameObject.SetActive(true);
            Assert.Equal("2", profile.LevelNumber.text);
        }

        [Fact]
        public void EvolveTakesItsPriceOnTheServerToo()
        {
            var album = OpenAlbum(25);
            PlayfabManager.Instance.Player.XP = 200;
            Card.GetCachedCard(CardID.Horvath).Data.Level = 5;
            Assert.True(Press<UpgradeCardController>(album.TeamController.DefenderSlot.AttachedCard, v => v.InfoButton).EvolveButton.Click());
            Assert.True(((EvolvePlayerWindowController)WindowMgr.FocusWindowDetail.WindowController).EvolveButton.Click());
            // Evolving from level 5 costs 10, taking the coins from 25 to 15.
            Assert.Equal(15, Currency.Instance.Coins);

            // The balances the server holds, as the next launch's sign-in loads them.
            PlayfabManager.Instance.ResyncData();
            Engine.RunFrames(5);
            Assert.Equal(15, Currency.Instance.Coins);
        }

        [Fact]
        public void EvolveTradesLevelsForCopiesOfTheEvolution()
        {
            var album = OpenAlbum(100);
            PlayfabManager.Instance.Player.XP = 200;
            var horvath = Card.GetCachedCard(CardID.Horvath).Data;
            horvath.Level = 6;
            var upgrade = Press<UpgradeCardController>(album.TeamController.DefenderSlot.AttachedCard, v => v.InfoButton);
            Assert.True(upgrade.EvolveButton.Click());
            var evolve = (EvolvePlayerWindowController)WindowMgr.FocusWindowDetail.WindowController;
            Assert.Equal("+2", evolve.CardsCount.text);
            Assert.Equal("-1", evolve.LevelCost.text);
            // At level 6 an evolve gives 2 Santos copies for 1 level and 20 coins.
            Assert.Equal("20", evolve.Price.ValueText.text);

            Assert.True(evolve.EvolveButton.Click());
            // Horvath drops from 6 to 5, and the 2 copies make Santos owned.
            Assert.Equal(5, horvath.Level);
            Assert.True(Card.GetCachedCard(CardID.Santos).Data.Owned);
            Assert.Equal(2, Card.GetCachedCard(CardID.Santos).Data.NumOfCardsOwned);
            Assert.Equal(80, Currency.Instance.Coins);

            // At the base level an evolve leaves the card at level 1 for one copy.
            Assert.True(Engine.RunUntil(() => evolve.LevelCost.gameObject.activeSelf, 60));
            // At level 5 the cost is 4 levels. This second evolve costs 10 coins (80 to 70) and
            // gives 1 copy, 3 in all.
            Assert.Equal("-4", evolve.LevelCost.text);
            Assert.True(evolve.EvolveButton.Click());
            Assert.Equal(1, horvath.Level);
            // At level 1 a further evolve is refused.
            Assert.False(evolve.EvolveButton.Click());
            Assert.Equal(3, Card.GetCachedCard(CardID.Santos).Data.NumOfCardsOwned);
            Assert.Equal(70, Currency.Instance.Coins);
            Assert.True(evolve.CloseButton.Click());
            // Closing the evolve window gives focus back to the upgrade window it was opened from.
            Assert.Same(upgrade, WindowMgr.FocusWindowDetail.WindowController);
        }

        [Fact]
        public void CardsAreUsedSwappedAndRemovedAndTheTeamIsSavedOnLeaving()
        {
            var album = OpenAlbum(0);
            var kowalski = album.GetCardFromStacks(CardID.Kowalski);
            Press<BaseWindowController>(kowalski, v => v.UseButton);
            // Kowalski fills the empty midfielder slot, and its card is hidden from the stacks
            // while it is in the team.
            Assert.Equal(CardID.Kowalski, GlobalData.CampaignGlobalData.MidfielderEnumID);
            Assert.False(kowalski.gameObject.activeSelf);

            Press<BaseWindowController>(album.GetCardFromStacks(CardID.Lindqvist), v => v.UseButton);
            Assert.Equal(CardID.Lindqvist, GlobalData.CampaignGlobalData.AttackerEnumID);
            // Lindqvist takes the attacker slot, and Barnetta, which it replaced, is shown in the
            // stacks again.
            Assert.True(album.GetCardFromStacks(CardID.Barnetta).gameObject.activeSelf);

            Press<BaseWindowController>(album.TeamController.MidfielderSlot.AttachedCard, v => v.RemoveButton);
            Assert.Equal(CardID.Undefined, GlobalData.CampaignGlobalData.MidfielderEnumID);
            Assert.True(kowalski.gameObject.activeSelf);

            // The team is written to PlayFab only when the screen changes, so the user data is
            // read after the main screen is current.
            Assert.True(ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN));
            Assert.True(Engine.RunUntil(() => ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN, 100));
            Dictionary<string, UserDataRecord> saved = null;
            // The request is answered through a callback, so the following frames wait until saved
            // is set.
            PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => saved = r.Data, null);
            Assert.True(Engine.RunUntil(() => saved != null, 10));
            Assert.Equal("Lindqvist", saved["Attacker"].Value);
            Assert.Equal("Horvath", saved["Defender"].Value);
        }

        [Fact]
        public void ALockedCardClickedAndUsedStaysOutOfTheTeam()
        {
            var album = OpenAlbum(0);
            var locked = album.GetCardFromStacks(CardID.Novak);
            // The signals are dispatched directly, as a tap and a Use would send them. Nothing is
            // clicked, since the locked card's buttons may not be reachable.
            CardController.SignalOnCardClick.Dispatch(locked);
            CardController.SignalOnCardAction.Dispatch(locked, CardController.CardAction.Use);
            Assert.Equal(CardID.Barnetta, GlobalData.CampaignGlobalData.AttackerEnumID);
        }

        [Fact]
        public void ANewCardSeenDirectlyLeavesTheNewCardArrowsList()
        {
            var album = OpenAlbum(0);
            var kowalski = album.GetCardFromStacks(CardID.Kowalski);
            // Kowalski starts somewhere other than first in the arrow's list, so clicking it is
            // not following the arrow.
            Assert.NotSame(kowalski, album.NewCardHintArrow.NewCards[0]);
            Assert.True(kowalski.View.Button.Click());
            Assert.DoesNotContain(kowalski, album.NewCardHintArrow.NewCards);
        }

        [Fact]
        public void OwnedCardsAreSortedByRarityThenByArena()
        {
            // Every card after Horvath in the enum order is owned, so the found group holds cards
            // of several rarities and arenas.
            var album = OpenAlbum(0, System.Array.FindAll((CardID[])System.Enum.GetValues(typeof(CardID)), id => id > CardID.Horvath));
            var found = album.CardStacks[0].FoundCardsLayoutGroup;
            var order = new List<string>();
            for (int i = 0; i < found.childCount; i++) order.Add(found.GetChild(i).GetComponent<CardController>().LinkedCardID.ToString());
            // Only the first three entries are compared.
            Assert.Equal(new[] { "Ferreira", "Santos", "Okafor" }, order.GetRange(0, 3));
        }

        [Fact]
        public void SlotTableAddsUpTheSlotsEachLevelUnlocks()
        {
            OpenAlbum(0);
            var display = Object.FindObjectOfType<AlbumActivePlayerDisplay>();
            Assert.Equal(new[] { 1, 2, 3, 4 }, System.Array.ConvertAll(display.Display, e => e.Level));
            // Levels 1 to 4 allow 5 to 8 active players.
            Assert.Equal(new[] { 5, 6, 7, 8 }, System.Array.ConvertAll(display.Display, e => e.ActivePlayer));
            Assert.Equal("5", display.ActualActive.text);
            PlayfabManager.Instance.Player.XP = 50;
            // Setting XP to 50 puts the player at level 3, and the text shows 7 at once, with no
            // frames run.
            Assert.Equal("7", display.ActualActive.text);

            Assert.Equal(2, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(2));
            // The copies needed grow from 2 for level 2 to 800 for level 20.
            Assert.Equal(800, CardUpgradeConstants.GetNeededCardsForLevelUpgrade(20));
            Assert.Equal(50, CardUpgradeConstants.GetUpgradeCoinPrice(Card.GetCachedCard(CardID.Lindqvist), 2));
        }
    }
}
