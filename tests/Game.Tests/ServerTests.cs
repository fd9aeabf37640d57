/*
 * End-to-end tests against the local PlayFabServer: each changes player state through the game's
 * managers, then checks what the server keeps and what sign-in reads back. The constructor loads
 * the managers for every test. Relaunch resets the server from its saved file, starts a new run
 * and reloads the managers, so a test can observe a second launch on the same data folder.
 * Engine.RunUntil and RunFrames advance frames until the asynchronous server callbacks have
 * completed, and only then do the assertions read their results.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using Example;
using PlayFab;
using UnityEngine;
using Xunit;
using GameCore = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    /// <summary>The server: what it keeps between launches, what sign-in reads back, and its answers.</summary>
    public class ServerTests : EndTest
    {
        public ServerTests()
        {
            LoadManagers();
        }

        public override void Dispose()
        {
            // Every album screen is deactivated before base.Dispose, so none is still active
            // during the base cleanup.
            foreach (var album in Object.FindObjectsOfType<AlbumScreenController>()) album.gameObject.SetActive(false);
            base.Dispose();
        }

        /// <summary>A new launch on the same data folder, the server started again from its file.</summary>
        private void Relaunch()
        {
            // The order matters: the server is reset before NewRun, and the scenes are registered
            // again before LoadManagers loads them.
            PlayFabServer.Reset();
            NewRun();
            Scenes.RegisterAll();
            LoadManagers();
        }

        [Fact]
        public void TheNextLaunchIsTheSamePlayerWithItsCoinsXPAndChestSlots()
        {
            // The id is kept to show that the relaunch signs in as the same player rather than a
            // new one.
            string player = PlayfabManager.Instance.PlayfabId;
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, 30) });
            PlayfabManager.Instance.Player.XP = 25;
            PlayfabManager.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Tutorial, false, false, false, -1);
            // The test waits up to 5 for the chest to appear in slot 1, then runs two more frames
            // before relaunching.
            Assert.True(Engine.RunUntil(() => ChestManager.Instance.GetSlotReward(ChestSlotID.Slot1) != null, 5));
            Engine.RunFrames(2);

            Relaunch();
            Assert.Equal(player, PlayfabManager.Instance.PlayfabId);
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("(new player)"));
            Assert.Equal(30, Currency.Instance.Coins);
            // After the relaunch, XP 25 is read back as level 2, and FirstUnsubscribeLevel gives
            // -1.
            Assert.Equal(new[] { 25, 2, -1 }, new[] { PlayfabManager.Instance.Player.XP, PlayfabManager.Instance.Player.Level, PlayfabManager.Instance.Player.FirstUnsubscribeLevel() });
            // The tutorial chest in slot 1 still carries 50 of the currency with ID "CO" and is
            // also kept in TruhlyData at index 1.
            Assert.Equal(50, ChestManager.Instance.GetSlotReward(ChestSlotID.Slot1).Currs.Single(c => c.ID == "CO").Amount);
            Assert.Equal(ChestID.Tutorial, GlobalData.TruhlyData.GetTruhla(1).ChestID);
        }

        [Fact]
        public void SignInLoadsTheCardBalanceAndPricesFromTheTitleData()
        {
            // Both constants are cleared first, so the values checked below can only come from the
            // title data that Reconnect loads.
            CardUpgradeConstants.LevelsCardPrice = null;
            CardUpgradeConstants.CommonMaxLevel = 0;
            PlayfabManager.Instance.Reconnect();
            Assert.True(Engine.RunUntil(() => CardUpgradeConstants.LevelsCardPrice != null, 5));
            // Levels 2, 3 and 4 need 2, 4 and 10 cards.
            Assert.Equal(new[] { 2, 4, 10 }, new[] { 2, 3, 4 }.Select(CardUpgradeConstants.GetNeededCardsForLevelUpgrade));
            Assert.Equal(10, CardUpgradeConstants.CommonMaxLevel);
            // A balance without its quality weights changes nothing.
            JsonUtility.FromJson<CardsStats>("{\"Common\":{},\"Rare\":{},\"Epic\":{},\"Legendary\":{},\"CardStatsGen\":{}}").SetConstant();
            Assert.Equal(new[] { 2, 4, 10 }, new[] { 2, 3, 4 }.Select(CardUpgradeConstants.GetNeededCardsForLevelUpgrade));
            // The switch price also comes from the title data: 10 diamonds.
            var switchPrice = Currency.GetPrice(PriceNames.SwitchCardPrice);
            Assert.Equal(CurrencyID.Diamonds, switchPrice.ID);
            Assert.Equal(10, switchPrice.Value);
        }

        [Fact]
        public void SignInLoadsThePlayersNameAndCountry()
        {
            int loaded = 0;
            PlayfabManager.Instance.SignalOnPlayerInfoLoaded.AddListener(() => loaded++);
            // The server reports CH as the location for this sign-in. It is set back to US at the
            // end for the other tests.
            PlayFabServer.Location = PlayFab.ClientModels.CountryCode.CH;
            PlayfabManager.Instance.Reconnect();
            Assert.True(Engine.RunUntil(() => loaded == 1, 5));
            // With no display name set, PlayerName equals the PlayFab id.
            Assert.Equal(PlayfabManager.Instance.PlayfabId, PlayfabManager.Instance.PlayerName);
            Assert.Equal("CH", MultiplayerData.PlayerCountry);
            PlayFabServer.Location = PlayFab.ClientModels.CountryCode.US;
        }

        [Fact]
        public void AnUpgradeTakesItsPriceAndRaisesTheCardOnTheServer()
        {
            // One Barnetta card and 7 coins go in. After the upgrade and a resync the balance is
            // 2, so the upgrade cost 5 coins.
            CardUtils.AddCards(CardID.Barnetta, 1, true);
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, 7) });
            // The upgrade goes through the album screen: select the attacker card, open its
            // upgrade window, then confirm in the focused UpgradeCardController.
            Assert.True(GameCore.ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN));
            Assert.True(Engine.RunUntil(() => GameCore.ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 100));
            CardController card = ((AlbumScreenController)GameCore.ScreenMgr.ActiveSceneController).TeamController.AttackerSlot.AttachedCard;
            Assert.True(card.View.Button.Click());
            Assert.True(card.View.UpgradeButton.Click());
            Assert.True(((UpgradeCardController)GameCore.WindowMgr.FocusWindowDetail.WindowController).Upgradebutton.Click());
            Engine.RunFrames(5);

            Assert.DoesNotContain(Debug.Lines, l => l.Contains("Card after upgrade not in invetory"));
            // ResyncData reads the balance back from the server, so the final 2 coins show that
            // the server charged the price.
            PlayfabManager.Instance.ResyncData();
            Engine.RunFrames(5);
            Assert.Equal(2, Currency.Instance.Coins);
        }

        [Fact]
        public void EachLeagueResultMovesTheCrownsAndReachingTheNextLeagueChangesIt()
        {
            // Eliminating the opponent's team wins the league match for 100 crowns, and 100 crowns
            // maps to league index 1.
            OpenLevel(League());
            Match.TeamEliminated(Match.player2);
            Assert.True(Engine.RunUntil(() => PlayfabManager.Instance.LastMatchResults != null, 300));
            Assert.Equal(100, PlayfabManager.Instance.Crowns);
            Assert.Equal(1, MultiplayerLeaguesManager.Instance.GetLeagueIndexByCrowns(PlayfabManager.Instance.Crowns));
        }

        [Fact]
        public void TheSeasonChestIsClaimedWithItsContents()
        {
            // Claiming opens the briefcase window. Clicking its claim button grants 50 coins and 2
            // diamonds and moves LastRewardClaimed of Season1 to 1.
            PlayfabManager.Instance.ClaimCampaignChest("Season1");
            var claim = (ClaimBriefcaseWindowController)WaitForWindow(WindowID.ClaimBriefcaseWindow).WindowController;
            Assert.True(claim.ClaimButton.Click());
            Assert.Equal(50, Currency.Instance.Coins);
            Assert.Equal(2, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Equal(1, SoccerCampaignsManager.Instance.GetSoccerSeason("Season1").LastRewardClaimed);
        }
    }
}
