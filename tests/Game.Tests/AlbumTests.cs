using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class AlbumTests : EngineTest
    {
        public AlbumTests()
        {
            Scenes.RegisterAll();
        }

        /// <summary>
        /// The managers scene, signed in, with a team of Barnetta (attacker) and Horvath (defender)
        /// and 1000 coins; then the album screen.
        /// </summary>
        private AlbumScreenController OpenAlbum()
        {
            SceneManager.LoadSceneAsync(Scenes.Managers);
            Assert.True(Engine.RunUntil(() => Assets.Scripts.Core.Game.Instance != null, 20));
            if (Object.FindObjectOfType<LeveledCardPresets>() == null) AddCards();
            if (Object.FindObjectOfType<Currency>() == null) new GameObject("Currency").AddComponent<Currency>();
            if (Object.FindObjectOfType<GAWrapper>() == null) new GameObject("GAWrapper").AddComponent<GAWrapper>();
            PlayfabManager.Instance.Login();
            Engine.RunFrames(2);

            CardUtils.UnlockAndAddCards(new List<CardAmount> { new CardAmount(CardID.Barnetta, 2), new CardAmount(CardID.Horvath, 0), new CardAmount(CardID.Kowalski, 0) });
            GlobalData.CampaignGlobalData.AttackerEnumID = CardID.Barnetta;
            GlobalData.CampaignGlobalData.DefenderEnumID = CardID.Horvath;
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, 1000) });

            Assert.True(ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN));
            Assert.True(Engine.RunUntil(() => ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 100));
            return (AlbumScreenController)ScreenMgr.ActiveSceneController;
        }

        private static void AddCards()
        {
            var presets = new GameObject("Cards").AddComponent<LeveledCardPresets>();
            var field = typeof(LeveledCardPresets).GetField("_cardDefinitions", BindingFlags.Instance | BindingFlags.NonPublic);
            var cards = JObject.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Cards.json")))["Cards"].ToObject<List<CardDef>>();
            field.SetValue(presets, cards.Select(c => c.CreateDefinition()).ToArray());
            typeof(LeveledCardPresets).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(presets, null);
        }

        [Fact]
        public void CardIsUpgradedFromItsButtons()
        {
            var album = OpenAlbum();
            var card = album.TeamController.AttackerSlot.AttachedCard;
            Assert.True(card.View.Button.Click());
            Assert.True(card.View.UpgradeButton.Click());
            var window = (UpgradeCardController)WindowMgr.FocusWindowDetail.WindowController;
            Assert.True(window.Upgradebutton.Click());
            var data = Card.GetCachedCard(CardID.Barnetta).Data;
            Assert.Equal(2, data.Level);
            Assert.Equal(0, data.NumOfCardsOwned);
            Assert.Equal(995, Currency.Instance.Coins);
            foreach (var l in Debug.Lines) System.Console.WriteLine(l);
        }
    }
}
