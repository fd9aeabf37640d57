/*
 * Registers a builder for each scene under its name and builds those scenes from components, JSON
 * data files and Resources art. RegisterAll pairs each scene name with a builder. The boot
 * builders make a loader that runs the Managers scene and then the Session scene. BuildManagers
 * creates the lasting services in a set order, because later ones take references to earlier ones:
 * transitions and windows come before the screen manager, and both come before Game. The card
 * catalogue and leagues come from Cards.json and Leagues.json, and each game area adds its share
 * through the partial methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Timers;
using Assets.Scripts.WebGL;
using DorlaVia.Timer;
using DorlaVia.Unlockables.Achievements;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition;
using Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition.transitions.Cube;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Loader;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using DorlaVia.I2Utils;
using DorlaVia.View.Event;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The code that builds each scene of the game, as Unity's scenes held them: the boot scenes, the
    /// loaders, the managers, the screens and the windows.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// These names are the keys RegisterAll uses and the names the loaders ask for. Loader and
        /// DelayedLoader also name the loader display scenes.
        /// </summary>
        public const string Boot = "Boot", DelayedBoot = "DelayedBoot", Loader = "Loader", DelayedLoader = "DelayedLoader";
        public const string Managers = "Managers", Session = "Session";

        public static void RegisterAll()
        {
            // The normal boot shows the Loader scene and loads the scenes of LoadList in order,
            // showing the connecting term meanwhile.
            Engine.RegisterScene(Boot, () => Make<GameLoader>("GameLoader", l =>
            {
                l.LoaderScreenName = Loader;
                l.ConnectingTerm = new I2TermSelector { Term = "Loader/Connecting" };
                l.SceneLoadList = LoadList();
            }));
            // The delayed boot loads only Managers up front and keeps Session as its last setup.
            Engine.RegisterScene(DelayedBoot, () => Make<DelayedGameLoader>("DelayedGameLoader", l =>
            {
                l.LoaderScreenName = DelayedLoader;
                l.SceneLoadList = new List<SceneSetup> { new SceneSetup { SceneName = Managers, LoadingPhaseTerm = new I2TermSelector() } };
                l.LastSceneSetup = new SceneSetup { SceneName = Session, LoadingPhaseTerm = new I2TermSelector() };
            }));
            Engine.RegisterScene(Loader, () => Make<LoaderDisplay>("LoaderDisplay"));
            // The continue button also gets a FinishLoadingButton, given the display's own Button
            // so that both act on the same button.
            Engine.RegisterScene(DelayedLoader, () =>
            {
                var display = Make<DelayedLoaderDisplay>("DelayedLoaderDisplay");
                var finish = display.ContinueButtonGO.AddComponent<FinishLoadingButton>();
                finish.Button = display.ContinueButton;
            });
            Engine.RegisterScene(Managers, BuildManagers);
            Engine.RegisterScene(Session, () => Make<FirstScreenInitialization>("FirstScreenInitialization"));
            Engine.RegisterScene(ScreenIDs.MAIN_SCREEN, BuildMainScreen);
            Engine.RegisterScene(ScreenIDs.CHAMPIONSHIP_SCREEN, BuildTournamentScreen);
            RegisterMatchScenes();
            RegisterEndScenes();
            RegisterCampaignScenes();
            RegisterAlbumScenes();
            RegisterChestScenes();
            RegisterShopScenes();
            RegisterLeaderboardScenes();
        }

        // Each area of the game registers its own scenes, managers and windows in its own file
        // (Scenes.<Area>.cs); an area with nothing to add leaves its part out.
        static partial void RegisterMatchScenes();
        static partial void RegisterEndScenes();
        static partial void RegisterCampaignScenes();
        static partial void RegisterAlbumScenes();
        static partial void RegisterChestScenes();
        static partial void RegisterShopScenes();
        static partial void RegisterLeaderboardScenes();
        /// <summary>
        /// A partial method that no part of the class implements does nothing, and the arguments of
        /// its calls are not evaluated. The manager adders get Game's transform and the main-screen
        /// adders get the screen controller's transform.
        /// </summary>
        static partial void AddMatchManagers(Transform managers);
        static partial void AddEndManagers(Transform managers);
        static partial void AddCampaignManagers(Transform managers);
        static partial void AddAlbumManagers(Transform managers);
        static partial void AddChestManagers(Transform managers);
        static partial void AddShopManagers(Transform managers);
        static partial void AddLeaderboardManagers(Transform managers);
        static partial void AddChestMainScreen(Transform screen);
        static partial void AddShopMainScreen(Transform screen);
        static partial void AddLeaderboardMainScreen(Transform screen);
        /// <summary>
        /// The window adders get the WindowManager's own Windows list and transform, so what they
        /// add goes straight into the manager's list.
        /// </summary>
        static partial void AddMatchWindows(List<WindowManager.WindowPrefab> windows, Transform parent);
        static partial void AddEndWindows(List<WindowManager.WindowPrefab> windows, Transform parent);
        static partial void AddCampaignWindows(List<WindowManager.WindowPrefab> windows, Transform parent);
        static partial void AddAlbumWindows(List<WindowManager.WindowPrefab> windows, Transform parent);
        static partial void AddChestWindows(List<WindowManager.WindowPrefab> windows, Transform parent);
        static partial void AddShopWindows(List<WindowManager.WindowPrefab> windows, Transform parent);
        static partial void AddLeaderboardWindows(List<WindowManager.WindowPrefab> windows, Transform parent);

        /// <summary>
        /// The main screen: each area adds its parts (chest slots, shop buttons, boards). Its
        /// navigation buttons are wired in the inspector to the screen manager's ChangeScreen, its
        /// Play button to the screen's OnStartMatchClicked.
        /// </summary>
        private static void BuildMainScreen()
        {
            var screen = Make<MainScreenController>("ScreenController");
            // Each iteration captures its own target, so the button named after ALBUM_SCREEN
            // changes to ALBUM_SCREEN and not to the last of the three. The listener is
            // persistent, so it is stored with the button.
            foreach (var target in new[] { ScreenIDs.CAMPAIGN_SCREEN, ScreenIDs.ALBUM_SCREEN, ScreenIDs.CHAMPIONSHIP_SCREEN })
                Make<Button>(target, b => b.onClick.AddPersistentListener((UnityAction)(() => Game.ScreenMgr.ChangeScreen(target))), screen.transform);
            Make<Button>("ButtonPlay", b => b.onClick.AddPersistentListener((UnityAction)screen.OnStartMatchClicked), screen.transform);
            // The area parts go in before the ShopButton lookup below. That lookup searches only
            // the screen's direct children by name, so a ShopButton child must exist by then.
            AddChestMainScreen(screen.transform);
            AddShopMainScreen(screen.transform);
            AddLeaderboardMainScreen(screen.transform);
            // The store's button: hidden in a WebGL build, shown again off the web portal.
            var store = screen.transform.Find("ShopButton").gameObject;
            store.AddComponent<WebGLDisabler>();
            Make<MiniPlayDisablerWhenExternal>("MiniPlayDisabler", d =>
            {
                d.DisabledObjectsOnExternal = new[] { store };
                d.EnabledObjectsOnExternal = new GameObject[0];
            }, screen.transform);
        }

        /// <summary>
        /// The card catalogue: the presets (the rarity colours of Cards.json, blank art for the
        /// backgrounds and class icons) with the cards of Cards.json, as the card definitions held
        /// them, each with its avatar (blank art) from the avatars asset.
        /// </summary>
        private static void BuildCards()
        {
            var data = DataFile("Cards.json");
            var cards = data["Cards"].ToObject<List<CardDef>>();
            // Enum.Parse throws on an action name that SpecialAbilityAction lacks. Example: two
            // cards that both use action A and one that uses B give A and B once each, if both are
            // active. The query is deferred and runs only when the ability sprites are built
            // below.
            var active = cards.SelectMany(c => c.Actns).Select(a => (SpecialAbilityAction)Enum.Parse(typeof(SpecialAbilityAction), a.Action))
                .Where(IsActive).Distinct();
            var presets = Make<LeveledCardPresets>("LeveledCardPresets", p =>
            {
                // Populate runs first, so the two reflection loops below overwrite any term or
                // sprite field it filled.
                Populate(p, data["Presets"]);
                p.AvatarsDefinition = Engine.LoadAsset<Avatars>(a =>
                {
                    // There is one avatar per card, in Cards.json order. Each card's ID must parse
                    // as a CardID, and Resources.Load gives null where no sprite sits at the path.
                    a.AvatarsForPlayers = cards.Select(c => new AvatarsAndID { ID = (CardID)Enum.Parse(typeof(CardID), c.ID), Avatar = new PlayerAvatarDefinition
                    {
                        HeadSprite = Resources.Load<Sprite>("Avatars/" + c.ID + "/Head"),
                        BodySprite = Resources.Load<Sprite>("Avatars/" + c.ID + "/Body"),
                        HandSprite = Resources.Load<Sprite>("Avatars/" + c.ID + "/Hand"),
                    } }).ToList();
                    // Each ability icon is loaded from "Abilities/" plus the enum name.
                    a.AbilitiesSprites = active.Select(id => new AbilitySpriteAndID { AbilityID = id, Image = Resources.Load<Sprite>("Abilities/" + id) }).ToList();
                    a.StatsSprites = new List<StatsSpriteAndID>();
                });
                // This reads the AvatarsDefinition set just above. It builds one CardDefinition
                // per avatar, in the same order, holding only the ID and the avatar.
                SetField(p, "_cardDefinitions", p.AvatarsDefinition.AvatarsForPlayers.Select(a =>
                {
                    var definition = ScriptableObject.CreateInstance<CardDefinition>();
                    definition.CardID = a.ID;
                    definition.AvatarDefinition = a.Avatar;
                    return definition;
                }).ToArray());
                // Example: a public field named TitleTerm gets "Cards/Title". Replace removes
                // every "Term" in the name, not only a suffix.
                foreach (var term in typeof(LeveledCardPresets).GetFields().Where(f => f.FieldType == typeof(I2TermSelector)))
                    term.SetValue(p, new I2TermSelector { Term = "Cards/" + term.Name.Replace("Term", "") });
                // Every public Sprite field is loaded from "Cards/" plus its exact field name.
                foreach (var art in typeof(LeveledCardPresets).GetFields().Where(f => f.FieldType == typeof(Sprite)))
                    art.SetValue(p, Resources.Load<Sprite>("Cards/" + art.Name));
            });
            // This runs after the configuration above and gives the presets the full definitions
            // that each CardDef builds, in Cards.json order.
            presets.SetNewCardsDefinitions(cards.Select(c => c.CreateDefinition()).ToArray());
        }

        /// <summary>Active abilities are the ones whose action is an ActionActiveAbility; the avatars list them with their icons.</summary>
        private static bool IsActive(SpecialAbilityAction action)
        {
            // Example: action Foo is looked up as type ActionFoo in the Actions sub-namespace of
            // ActionActiveAbility, and only in that class's assembly. GetType gives null when no
            // such type exists, so the action counts as not active.
            var type = typeof(ActionActiveAbility).Assembly.GetType(typeof(ActionActiveAbility).Namespace + ".Actions.Action" + action);
            // IsSubclassOf is false for ActionActiveAbility itself and for unrelated types.
            return type != null && type.IsSubclassOf(typeof(ActionActiveAbility));
        }

        private static List<SceneSetup> LoadList()
        {
            // Managers loads first. Session then waits for PlayFab to finish initializing before
            // it loads.
            return new List<SceneSetup>
            {
                new SceneSetup { SceneName = Managers, LoadingPhaseTerm = new I2TermSelector { Term = "Loader/Loading" } },
                new SceneSetup { SceneName = Session, WaitForPlayfabInitialization = true, LoadingPhaseTerm = new I2TermSelector { Term = "Loader/Loading" } },
            };
        }

        private static void BuildManagers()
        {
            Make<SoundModel>("SoundModel", s =>
            {
                // The clips carry only a name and no sample data.
                s.ButtonClick = new AudioClip { name = "ButtonClick" };
                s.PuppetSong = new AudioClip { name = "PuppetSong" };
            });
            Make<PlayfabManager>("PlayfabManager");
            Make<PlayFabResultChecker>("PlayFabResultChecker");
            Make<GAWrapper>("GAWrapper");
            Make<SoccerCurrency>("Currency");
            Make<PSLTimerManager>("TimerManager");
            // The card catalogue is built after the core services and before GameInitialization.
            BuildCards();
            Make<GameInitialization>("GameInitialization");
            var leagues = DataFile("Leagues.json");
            Make<MultiplayerLeaguesManager>("MultiplayerLeaguesManager", m =>
            {
                // Each league entry becomes a MultiplayerLeague asset, kept as an ASeason in file
                // order.
                m.Seasons = leagues["Leagues"].Select(l => (ASeason)Asset<MultiplayerLeague>(l)).ToList();
                m.TutorialPlayerTeam = leagues["TutorialPlayerTeam"].ToObject<LevelCardSetup[]>();
                m.TutorialOpponentTeam = leagues["TutorialOpponentTeam"].ToObject<LevelCardSetup[]>();
            });

            var transition = Make<TransitionManager>("TransitionManager", t =>
            {
                // The transition camera sits on the manager's own object, and the cube transition
                // is its child.
                t.TransitionCamera = t.gameObject.AddComponent<Camera>();
                t.Transition = Make<CubeTransition>("CubeTransition", null, t.transform);
            });

            var windows = Make<WindowManager>("WindowManager", w =>
            {
                w.RootViewEventBehaviour = w.gameObject.AddComponent<ViewEventBehaviour>();
                // Of the two settings windows, only the global one is preloaded.
                w.Windows = new List<WindowManager.WindowPrefab>
                {
                    Window<BaseWindowController>(WindowID.GlobalSettingsWindow, w.transform, true),
                    Window<BaseWindowController>(WindowID.LevelSettingsWindow, w.transform, false),
                };
                // The areas append to this same list, after the two settings windows and in this
                // order.
                AddMatchWindows(w.Windows, w.transform);
                AddEndWindows(w.Windows, w.transform);
                AddCampaignWindows(w.Windows, w.transform);
                AddAlbumWindows(w.Windows, w.transform);
                AddChestWindows(w.Windows, w.transform);
                AddShopWindows(w.Windows, w.transform);
                AddLeaderboardWindows(w.Windows, w.transform);
            });

            // This takes the transition and window managers made above. Only the main screen is
            // preloaded.
            var screens = Make<ScreenManager>("ScreenManager", s =>
            {
                s.TransitionManager = transition;
                s.WindowManager = windows;
                s.ScreenPreloadSetting = new List<ScreenPreloadSettings>
                {
                    new ScreenPreloadSettings { Name = ScreenIDs.MAIN_SCREEN, PreloadType = ScreenPreloadType.Preload },
                };
            });

            // Game shares the same screen and window managers, and its achievements manager sits
            // on Game's own object.
            var game = Make<Game>("Game", g =>
            {
                g.ScreenManager = screens;
                g.WindowManager = windows;
                g.AchievementsManager = g.gameObject.AddComponent<AchievementsManager>();
            });
            Make<MiniPlayManager>("MiniPlayManager");

            AddMatchManagers(game.transform);
            AddEndManagers(game.transform);
            AddCampaignManagers(game.transform);
            AddAlbumManagers(game.transform);
            AddChestManagers(game.transform);
            AddShopManagers(game.transform);
            AddLeaderboardManagers(game.transform);
        }

        /// <summary>A window prefab: an inactive template that the window manager clones.</summary>
        internal static WindowManager.WindowPrefab Window<T>(WindowID id, Transform parent, bool preload, Action<T> configure = null) where T : BaseWindowController
        {
            // The object is named after the enum value, so WindowID.GlobalSettingsWindow gives
            // "GlobalSettingsWindow". The configure action may be null.
            var prefab = Make(id.ToString(), configure, parent);
            // The template is kept inactive, so it stays hidden and runs no Update.
            prefab.gameObject.SetActive(false);
            return new WindowManager.WindowPrefab { WindowID = id, Prefab = prefab, Preload = preload };
        }
    }
}
