using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Foxmarks;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The album: its screen (the cards, the team, the slot table) and its windows (upgrade, the
    /// upgrade popup, evolve, level-up).
    /// </summary>
    public static partial class Scenes
    {
        static partial void RegisterAlbumScenes()
        {
            Engine.RegisterScene(ScreenIDs.ALBUM_SCREEN, BuildAlbumScreen);
        }

        static partial void AddAlbumWindows(List<WindowManager.WindowPrefab> windows, Transform parent)
        {
            windows.Add(Window<UpgradeCardController>(WindowID.UpgradeWindow, parent, false, w =>
            {
                w.CardDetail = Make<CardDetailController>("CardDetail", d => d.DisplayedCard = Card("Card", d.transform), w.transform);
                w.UpdatePrice = Make<CurrencyDisplay>("Price", null, w.transform);
                w.albumController = Make<TutorialAlbumController>("Tutorial", null, w.transform);
                w.Profile = Make<ProfileDisplay>("Profile", p =>
                {
                    var prefabs = new GameObject("Prefabs");
                    prefabs.SetActive(false);
                    prefabs.transform.SetParent(p.transform, false);
                    p.XPFly = Make<XPFlyAnimation>("XPFly", null, prefabs.transform).gameObject;
                }, w.transform);
            }));
            windows.Add(Window<DefaultWindowController>(WindowID.PlayerUpgradeWindow, parent, false));
            windows.Add(Window<EvolvePlayerWindowController>(WindowID.EvolveWindow, parent, false, w =>
            {
                w.CardControllerOrigin = Card("Origin", w.transform);
                w.CardControllerEvolution = Card("Evolution", w.transform);
                w.Price = Make<CurrencyDisplay>("Price", null, w.transform);
            }));
            windows.Add(Window<PlayerLevelUpWindowController>(WindowID.PlayerLevelUpWindow, parent, false, w =>
            {
                // The rewards and Continue show up one by one after the window opens.
                w.Reward1 = Make<CurrencyDisplayWithLabel>("Reward1", null, w.transform);
                w.Reward2 = Make<CurrencyDisplayWithLabel>("Reward2", null, w.transform);
                w.ContinueButton = Make<Button>("ContinueButton", null, w.transform);
                foreach (var shown in new Component[] { w.Reward1, w.Reward2, w.ContinueButton })
                    shown.gameObject.SetActive(false);
            }));
        }

        /// <summary>
        /// The album screen: the team above one stack with a place for every card of the catalogue,
        /// and the table of slots unlocked by level.
        /// </summary>
        private static void BuildAlbumScreen()
        {
            Make<AlbumScreenController>("ScreenController", s =>
            {
                s.TeamController = Make<AlbumTeamController>("Team", t =>
                {
                    t.AttackerSlot = Slot("AttackerSlot", t.transform);
                    t.DefenderSlot = Slot("DefenderSlot", t.transform);
                    t.MidfielderSlot = Slot("MidfielderSlot", t.transform);
                    t.GoalkeeperSlot = Slot("GoalkeeperSlot", t.transform);
                }, s.transform);
                s.AlbumController = Make<TutorialAlbumController>("Tutorial", null, s.transform);
                s.InfoBubble = new GameObject("InfoBubble");
                s.InfoBubble.transform.SetParent(s.transform, false);
                s.InfoBubble.SetActive(false);
                s.CardStacks = new List<AlbumCardsStack>
                {
                    Make<AlbumCardsStack>("Cards", c =>
                    {
                        c.FoundCardsLayoutGroup = new GameObject("Found").transform;
                        c.FoundCardsLayoutGroup.SetParent(c.transform, false);
                        c.LockedCardsLayoutGroup = new GameObject("Locked").transform;
                        c.LockedCardsLayoutGroup.SetParent(c.transform, false);
                        foreach (var id in LeveledCardPresets.Instance.GetAllAvailableCardIDs())
                            Card(id.ToString(), c.FoundCardsLayoutGroup);
                    }, s.transform)
                };
                s.NewCardHintArrow = Make<AlbumSelectedCardScroller>("NewCardArrow", null, s.transform);
                Make<AlbumActivePlayerDisplay>("ActiveSlots", d => d.Display = new[]
                {
                    Make<AlbumActivePlayerEntryDisplay>("Entry1", null, d.transform),
                    Make<AlbumActivePlayerEntryDisplay>("Entry2", null, d.transform),
                    Make<AlbumActivePlayerEntryDisplay>("Entry3", null, d.transform),
                    Make<AlbumActivePlayerEntryDisplay>("Entry4", null, d.transform),
                }, s.transform);
            });
        }

        private static AlbumTeamSlot Slot(string name, Transform parent)
        {
            return Make<AlbumTeamSlot>(name, s => s.AttachedCard = Card("Card", s.transform), parent);
        }

        /// <summary>A card widget: its view with the avatar and the progress toward the next level.</summary>
        private static CardController Card(string name, Transform parent)
        {
            return Make<CardController>(name, c => c.View = Make<CardView>("View", v =>
            {
                v.AvatarController = Make<PlayerAvatarController>("Avatar", null, v.transform);
                v.ProgressBar = Make<CardProgressBar>("Progress", null, v.transform);
            }, c.transform), parent);
        }
    }
}
