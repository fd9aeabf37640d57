/*
 * Builds the album's screen and windows as plain GameObject trees, wiring each controller's fields
 * to children made by Make and by the Slot, Card, Avatar and Ability helpers. RegisterAlbumScenes
 * ties the album's screen ID to BuildAlbumScreen, so the engine builds the screen from that ID.
 * AddAlbumWindows appends the upgrade, upgrade popup, evolve and level-up windows to the list it
 * is given. The team slots, the album's card stack and the upgrade window's detail all get the
 * same card widget from Card. The evolve window's origin and evolution cards get it too, so every
 * place reads a card through the same fields.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Foxmarks;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using I2.Loc;
using TMPro;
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
            // The builder fills the window controller's fields with children under the window's
            // own transform.
            windows.Add(Window<UpgradeCardController>(WindowID.UpgradeWindow, parent, false, w =>
            {
                // The window's card is no album card, so that a team card shows in it too.
                w.CardDetail = Make<CardDetailController>("CardDetail", d =>
                {
                    d.DisplayedCard = Card("Card", d.transform, c => c.InAlbum = false);
                    // The four stat displays are the ones LogUpgradeWindow reads through
                    // ValueText.
                    d.Health = Make<CardDetailInfoDisplay>("Health", null, d.transform);
                    d.Attack = Make<CardDetailInfoDisplay>("Attack", null, d.transform);
                    d.Armor = Make<CardDetailInfoDisplay>("Armor", null, d.transform);
                    d.Initiative = Make<CardDetailInfoDisplay>("Initiative", null, d.transform);
                }, w.transform);
                // The bool marks the ability display as active or passive; LogUpgradeWindow lists
                // only those whose object is active.
                w.PasiveAbility = Ability("PassiveAbility", false, w.transform);
                w.ActiveAbility = Ability("ActiveAbility", true, w.transform);
                // The ability icon and CardDisplay are not stored on the window; they are found
                // later with GetComponentInChildren, the icon even while inactive.
                Make<AbilityIconShow>("AbilityIcon", null, w.transform);
                Make<CardDisplay>("CardDisplay", d => d.AvatarController = Avatar(d.transform), w.transform);
                // Foreground goes under the window's content object rather than directly under its
                // root.
                new GameObject("Foreground").transform.SetParent(Content(w.transform), false);
                w.UpdatePrice = Make<CurrencyDisplay>("Price", null, w.transform);
                w.albumController = Make<TutorialAlbumController>("Tutorial", null, w.transform);
                // The XP fly animation is kept under an inactive Prefabs object, so it stays
                // inactive while the profile display holds it.
                w.Profile = Make<ProfileDisplay>("Profile", p =>
                {
                    var prefabs = new GameObject("Prefabs");
                    prefabs.SetActive(false);
                    prefabs.transform.SetParent(p.transform, false);
                    p.XPFly = Make<XPFlyAnimation>("XPFly", null, prefabs.transform).gameObject;
                }, w.transform);
            }));
            // The upgrade popup gets the default controller and no children.
            windows.Add(Window<DefaultWindowController>(WindowID.PlayerUpgradeWindow, parent, false));
            windows.Add(Window<EvolvePlayerWindowController>(WindowID.EvolveWindow, parent, false, w =>
            {
                w.CardControllerOrigin = Card("Origin", w.transform);
                w.CardControllerEvolution = Card("Evolution", w.transform);
                w.Price = Make<CurrencyDisplay>("Price", null, w.transform);
                // The evolve controls show from level 5 on; below it the locked view.
                w.Controls = new GameObject("Controls");
                w.Controls.transform.SetParent(w.transform, false);
                // EvolveButton sits under Controls, so whatever shows or hides Controls also shows
                // or hides the button.
                w.EvolveButton = Make<Button>("EvolveButton", null, w.Controls.transform);
                // The lab display has its own avatar; Program.Album points it at the evolution
                // card before reading GetCurrentCardId.
                Make<LabCardDisplay>("LabCard", d => d.AvatarController = Avatar(d.transform), w.transform);
                new GameObject("Foreground").transform.SetParent(Content(w.transform), false);
            }));
            windows.Add(Window<PlayerLevelUpWindowController>(WindowID.PlayerLevelUpWindow, parent, false, w =>
            {
                // The level-up window holds two reward displays and its Continue button.
                w.Reward1 = Make<CurrencyDisplayWithLabel>("Reward1", null, w.transform);
                w.Reward2 = Make<CurrencyDisplayWithLabel>("Reward2", null, w.transform);
                w.ContinueButton = Make<Button>("ContinueButton", null, w.transform);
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
                    // Each team slot pairs a card widget with a CardIconDisplay, which
                    // Program.Album finds by GetComponentInChildren and fills itself.
                    t.AttackerSlot = Slot("AttackerSlot", t.transform);
                    t.DefenderSlot = Slot("DefenderSlot", t.transform);
                    t.MidfielderSlot = Slot("MidfielderSlot", t.transform);
                    t.GoalkeeperSlot = Slot("GoalkeeperSlot", t.transform);
                }, s.transform);
                // Both tutorial tasks carry only a localization term, made by Task as
                // ScriptableObject instances.
                s.AlbumController = Make<TutorialAlbumController>("Tutorial", null, s.transform);
                s.Tutorial1 = Task("Tutorial/AlbumUpgradeCard");
                s.Tutorial2 = Task("Tutorial/AlbumUpgrade");
                // InfoBubble is created hidden and stays so until the controller shows it.
                s.InfoBubble = new GameObject("InfoBubble");
                s.InfoBubble.transform.SetParent(s.transform, false);
                s.InfoBubble.SetActive(false);
                // A single stack: every available card ID gets a card under Found, so Locked stays
                // empty and each catalogue card has a place.
                s.CardStacks = new List<AlbumCardsStack>
                {
                    Make<AlbumCardsStack>("Cards", c =>
                    {
                        c.FoundCardsLayoutGroup = new GameObject("Found").transform;
                        c.FoundCardsLayoutGroup.SetParent(c.transform, false);
                        c.LockedCardsLayoutGroup = new GameObject("Locked").transform;
                        c.LockedCardsLayoutGroup.SetParent(c.transform, false);
                        // IDs come from LeveledCardPresets, so the stack follows the catalogue;
                        // each card's object is named by its ID.
                        foreach (var id in LeveledCardPresets.Instance.GetAllAvailableCardIDs())
                            Card(id.ToString(), c.FoundCardsLayoutGroup);
                    }, s.transform)
                };
                s.NewCardHintArrow = Make<AlbumSelectedCardScroller>("NewCardArrow", null, s.transform);
                // Four entries make up the table of slots unlocked by level; the display is
                // reached through the hierarchy, not through a field of the screen.
                Make<AlbumActivePlayerDisplay>("ActiveSlots", d => d.Display = new[]
                {
                    Make<AlbumActivePlayerEntryDisplay>("Entry1", null, d.transform),
                    Make<AlbumActivePlayerEntryDisplay>("Entry2", null, d.transform),
                    Make<AlbumActivePlayerEntryDisplay>("Entry3", null, d.transform),
                    Make<AlbumActivePlayerEntryDisplay>("Entry4", null, d.transform),
                }, s.transform);
            });
        }

        /// <summary>
        /// AttachedCard is a complete card widget, so the slot exposes the same View, buttons and
        /// LinkedCardID as any other card.
        /// </summary>
        private static AlbumTeamSlot Slot(string name, Transform parent)
        {
            return Make<AlbumTeamSlot>(name, s =>
            {
                s.AttachedCard = Card("Card", s.transform);
                Make<CardIconDisplay>("Icon", null, s.transform);
            }, parent);
        }

        /// <summary>A card widget: its view with the avatar and the progress toward the next level.</summary>
        private static CardController Card(string name, Transform parent, System.Action<CardController> configure = null)
        {
            // configure runs last, after View and its avatar exist, so callers can change InAlbum
            // or any other field on a complete card.
            return Make<CardController>(name, c =>
            {
                c.View = Make<CardView>("View", v =>
                {
                    v.AvatarController = Avatar(v.transform);
                    v.ProgressBar = Make<CardProgressBar>("Progress", null, v.transform);
                }, c.transform);
                configure?.Invoke(c);
            }, parent);
        }

        /// <summary>An avatar: its UI images (a card) and its sprites (a player on the field).</summary>
        private static PlayerAvatarController Avatar(Transform parent)
        {
            // Both views are built for every avatar: ImageView holds the UI images whose Head
            // sprite the album logs, and SpriteView holds the field sprites.
            return Make<PlayerAvatarController>("Avatar", a =>
            {
                a.ImageView = Make<PlayerAvatarImageView>("Images", null, a.transform);
                a.SpriteView = Make<PlayerAvatarSpriteView>("Sprites", null, a.transform);
            }, parent);
        }

        /// <summary>The window's display of the card's passive or active ability: its icon, name and description.</summary>
        private static AbilityDisplay Ability(string name, bool active, Transform parent)
        {
            // Name and Description are Localize components on text objects, so they show I2 terms;
            // DescriptionParams sits on the description's object to supply its parameters.
            return Make<AbilityDisplay>(name, a =>
            {
                a.Active = active;
                a.Name = Make<TextMeshProUGUI>("Name", null, a.transform).gameObject.AddComponent<Localize>();
                a.Description = Make<TextMeshProUGUI>("Description", null, a.transform).gameObject.AddComponent<Localize>();
                a.DescriptionParams = a.Description.gameObject.AddComponent<LocalizationParamsManager>();
            }, parent);
        }
    }
}
