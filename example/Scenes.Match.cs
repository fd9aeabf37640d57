/*
 * Builds the Level screen and the match windows, then plays and logs matches. RegisterMatchScenes
 * registers BuildLevelScreen under the Level screen ID. AddMatchWindows swaps the plain options
 * window for the match's own and adds the potions window. BuildLevelScreen assembles everything
 * under a root kept inactive until the end: a MatchManager with two teams made by Team and Slot,
 * the ball and the match buttons, the speed burst, MatchLog and the level displays, and finally
 * the LevelScreenController that links them. While PlayMatches is on, MatchLog clicks Autoplay or
 * Next turn, and each frame after Update it compares every active card's stats with what it last
 * logged.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.HUD;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.LevelScreen.MatchAnimation;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The match: the Level screen (both teams with their slots and cards, the ball, the match
    /// buttons) and the windows the match opens (options with surrender, potions).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Where the match tutorial's prefab is registered (Resources).</summary>
        public const string MatchTutorialPrefab = "Tutorial/MatchTutorial";

        /// <summary>
        /// The start's player on the Level screen: taps Autoplay (or Next turn while Autoplay is not
        /// offered) and logs the match. Tests that play the turns themselves turn it off.
        /// </summary>
        public static bool PlayMatches = true;

        static partial void RegisterMatchScenes()
        {
            Engine.RegisterScene(ScreenIDs.LEVEL_SCREEN, BuildLevelScreen);
        }

        static partial void AddMatchWindows(List<WindowManager.WindowPrefab> windows, Transform parent)
        {
            // The match's options window replaces the plain one: it offers surrender.
            int index = windows.FindIndex(w => w.WindowID == WindowID.LevelSettingsWindow);
            // FindIndex gives -1 when no plain options window was registered. Otherwise the
            // prefab's object is destroyed and the entry dropped, so only the match's window is
            // registered under that ID.
            if (index >= 0)
            {
                Object.Destroy(windows[index].Prefab.gameObject);
                windows.RemoveAt(index);
            }
            windows.Add(Window<LevelSettingsWindowController>(WindowID.LevelSettingsWindow, parent, false));
            windows.Add(Window<OfferPotionsWindowController>(WindowID.OfferPotionWindow, parent, false, w =>
            {
                // Populate must run first, because the buy buttons are made from w.Potions. There
                // is one button per potion, named Buy0, Buy1 and so on, so BuyButtons[i] lines up
                // with Potions[i].
                Populate(w, DataFile("Potions.json"));
                w.BuyButtons = w.Potions.Select((p, i) => Make<Button>("Buy" + i, null, w.transform)).ToArray();
            }));
        }

        private static void BuildLevelScreen()
        {
            var root = new GameObject("ScreenController");
            // The root stays inactive while it is built. Components under it, such as MatchLog and
            // LevelDisplays, subscribe to the manager's events in OnEnable, and that only runs at
            // the end, after their Manager fields are set.
            root.SetActive(false);
            // One animation config, shared by every card of both teams.
            var anims = ScriptableObject.CreateInstance<MatchCardAnimConfig>();
            anims.BallKick = Anim(0.4f);
            anims.BallBounceToNextPlayer = Anim(0.2f);
            anims.DefenderFlyCatch = Anim(0.3f);
            anims.DefenderReturnToSlot = Anim(0.3f);

            var manager = Make<MatchManager>("MatchManager", m =>
            {
                // player1 is the player's team, placed below the middle (side -1); player2 is the
                // opponent's team, placed above it (side 1). MatchLog and LevelDisplays treat
                // player1 as the player.
                m.player1 = Team("PlayerTeam", m.transform, -1f, false, anims);
                m.player2 = Team("OpponentTeam", m.transform, 1f, true, anims);
                m.Ball = Make<BallController>("Ball", null, m.transform);
                m.WinnerTable = Make<WinnerTableActivator>("WinnerTable", null, m.transform);
                m.Fireworks = Make<FireworksInstantiator>("Fireworks", null, m.transform);
                m.TutorialPrefabLocation = MatchTutorialPrefab;
                m.AIToggleButton = Make<ToggleButton>("Autoplay", null, m.transform);
                m.SpeedToggleButton = Make<ToggleButton>("Speed", null, m.transform);
                m.Background = Make<BackgroundManager>("Background", b => b.LeagueBackgrounds = new[]
                {
                    new LevelBackgroundPreset { Background = Resources.Load<Sprite>("Backgrounds/League") }
                }, m.transform);
                m.FlagOpponent = Make<FlagDisplayOpponent>("FlagOpponent", null, m.transform);
                m.OpponentNameDisplay = Make<NameDisplayOpponent>("OpponentName", null, m.transform);
                m.CrownsPlayer = Make<CrownsDisplay>("CrownsPlayer", null, m.transform).gameObject;
                m.PauseButton = Make<Button>("Pause", null, m.transform);
            }, root.transform);
            // SwitchControlls gets the player's team as its controller.
            Make<SwitchControlls>("SwitchControlls", s => s.playerController = manager.player1, root.transform);
            Make<SpeedBurstController>("SpeedBurst", s =>
            {
                s.MatchManager = manager;
                // The Button is added to the Image's own object.
                s.ActivateSpeedBurstButton = Make<Image>("SpeedBurstButton", null, s.transform).gameObject.AddComponent<Button>();
            }, root.transform);
            Make<MatchLog>("MatchLog", l => l.Manager = manager, root.transform);
            AddLevelDisplays(root.transform, manager);

            // The controller is added to the root last, once the manager and its buttons exist.
            // AutoplayButton is the Button on the Autoplay toggle's object.
            var screen = root.AddComponent<LevelScreenController>();
            screen.MatchManager = manager;
            screen.AutoplayButton = manager.AIToggleButton.GetComponent<Button>();
            // Pause and its resume button set the screen's Paused, as the inspector wired them.
            manager.PauseButton.onClick.AddPersistentListener((UnityAction)(() => screen.Paused = true));
            Make<Button>("Resume", b => b.onClick.AddPersistentListener((UnityAction)(() => screen.Paused = false)), root.transform);
            Fill(screen);
            // Activating the root runs OnEnable across the whole built hierarchy at once.
            root.SetActive(true);
        }

        private static MatchCardAnim Anim(float duration)
        {
            // The curve eases from 0 to 1 over normalized time 0 to 1, and Duration sets the
            // animation's length; a ball kick, for example, gets 0.4.
            return new MatchCardAnim { Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), Duration = duration };
        }

        /// <summary>A team: four slots on the field and four in the stack, each with its card.</summary>
        public static LevelTeamController Team(string name, Transform parent, float side, bool opponent, MatchCardAnimConfig anims)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<Animator>();
            var team = go.AddComponent<LevelTeamController>();
            // Slots are 3 apart in x and centred: x = 3i - 4.5 gives -4.5, -1.5, 1.5 and 4.5.
            // Active slots sit at y = 3 × side and stack slots at 6 × side. The player's row is
            // therefore at -3 with its stack at -6, and the opponent's at 3 and 6.
            team.ActiveCardsSlots = Enumerable.Range(0, 4).Select(i => Slot("Active" + i, team.transform, new Vector3(3f * i - 4.5f, 3f * side), opponent, false, anims)).ToArray();
            team.StackCardsSlots = Enumerable.Range(0, 4).Select(i => Slot("Stack" + i, team.transform, new Vector3(3f * i - 4.5f, 6f * side), opponent, true, anims)).ToArray();
            return team;
        }

        private static LevelTeamSlot Slot(string name, Transform parent, Vector3 position, bool opponent, bool stack, MatchCardAnimConfig anims)
        {
            return Make<LevelTeamSlot>(name, s =>
            {
                // This is the world position that Team computed.
                s.transform.position = position;
                s.AttachedCard = Make<MatchCardController>("Card", c =>
                {
                    // Each slot gets its own card controller. InStack and OpponentCard come from
                    // the slot, not from the card shown in it.
                    c.InMatch = true;
                    c.InAlbum = false;
                    c.InStack = stack;
                    c.OpponentCard = opponent;
                    c.OnClickOpensUpgradeWindow = true;
                    c.Anims = anims;
                    c.View = Make<CardView>("View", v =>
                    {
                        v.AvatarController = Make<PlayerAvatarController>("Avatar", null, v.transform);
                        v.Health = Make<CardDetailInfoDisplayHealth>("Health", null, v.transform);
                        v.Attack = Make<CardDetailInfoDisplaySwitchObject>("Attack", null, v.transform);
                        v.Armor = Make<CardDetailInfoDisplay>("Armor", null, v.transform);
                        v.Initiative = Make<CardDetailInfoDisplay>("Initiative", null, v.transform);
                        v.Poison = Make<CardDetailInfoDisplay>("Poison", null, v.transform);
                        v.Stun = Make<CardDetailInfoDisplay>("Stun", null, v.transform);
                        v.ActiveAbility = Make<CardAbilityInfoDisplay>("Ability", null, v.transform);
                    }, c.transform);
                    // Each effect value carries its sign as a prefix: plus for heal, poison cure
                    // and stat increase; minus for damage, poison and stat decrease. LevelDisplays
                    // reads the heal display's text to log heal pop-ups.
                    c.Effect = Make<CardEffectDisplay>("Effect", e =>
                    {
                        e.Health = Make<ValueAnimDisplay>("Heal", d => d.prefix = "+", e.transform);
                        e.Damage = Make<ValueAnimDisplay>("Damage", d => d.prefix = "-", e.transform);
                        e.Poison = Make<ValueAnimDisplay>("Poison", d => d.prefix = "-", e.transform);
                        e.PoisonCure = Make<ValueAnimDisplay>("PoisonCure", d => d.prefix = "+", e.transform);
                        e.IncreaseStat = Make<ValueDisplayWithSprite>("IncreaseStat", d => d.prefix = "+", e.transform);
                        e.DecreaseStat = Make<ValueDisplayWithSprite>("DecreaseStat", d => d.prefix = "-", e.transform);
                    }, c.transform);
                    // The damage pop-up starts inactive. LevelDisplays finds it with
                    // GetComponentInChildren(true) and shows it when the card takes damage.
                    Make<DamageAnimDisplay>("DamagePopup", null, c.transform).gameObject.SetActive(false);
                }, s.transform);
            }, parent);
        }

        /// <summary>
        /// The start's player and its record of the match: what the cards show each frame (health,
        /// stats, abilities cast, cards coming and going), written to the log turn by turn.
        /// </summary>
        private class MatchLog : MonoBehaviour
        {
            /// <summary>
            /// Names for the first eleven entries of the array Show builds, in the same order. The
            /// twelfth entry, the ability cooldown, has no name and is skipped by the stat loop.
            /// </summary>
            private static readonly string[] StatNames = { "Health", "Attack", "Armor", "Shield", "Spike", "LifeDrain", "Initiative", "AttacksNum", "Poison", "Stun", "DefensePriority" };

            public MatchManager Manager;

            /// <summary>
            /// The card last seen in each active slot, used to notice a card leaving.
            /// </summary>
            private readonly Dictionary<LevelTeamSlot, MatchStatsCard> _cards = new Dictionary<LevelTeamSlot, MatchStatsCard>();
            /// <summary>
            /// The stats last logged for each card. A card missing from this map is logged as
            /// coming in.
            /// </summary>
            private readonly Dictionary<MatchStatsCard, int[]> _shown = new Dictionary<MatchStatsCard, int[]>();
            /// <summary>
            /// Counts turn starts. The first turn logs as Turn 1, because the increment comes
            /// before the log.
            /// </summary>
            private int _turn;

            private void OnEnable()
            {
                Manager.OnTurnStart.AddListener(OnTurnStart);
                Manager.OnEndBattle.AddListener(OnEndBattle);
            }

            private void OnDisable()
            {
                Manager.OnTurnStart.RemoveListener(OnTurnStart);
                Manager.OnEndBattle.RemoveListener(OnEndBattle);
            }

            private void OnTurnStart()
            {
                Debug.Log("Turn " + ++_turn);
            }

            private void OnEndBattle(bool playerWon)
            {
                Debug.Log("Match over after " + _turn + " turns: " + (playerWon ? "the player wins" : "the opponent wins"));
            }

            private void Update()
            {
                // Nothing is played while PlayMatches is off or no game is running.
                if (!PlayMatches || !Manager.RunningGame)
                {
                    return;
                }
                // While Autoplay is offered, it is clicked only until it reads Toggled, so it is
                // never switched off again. Otherwise Next turn is clicked whenever it is
                // interactable.
                if (Manager.AIToggleButton.gameObject.activeInHierarchy)
                {
                    if (!Manager.AIToggleButton.Toggled)
                    {
                        Manager.AIToggleButton.Button.Click();
                    }
                }
                else if (Manager.NextTurn.interactable)
                {
                    Manager.NextTurn.Click();
                }
            }

            private void LateUpdate()
            {
                foreach (var team in new[] { Manager.player1, Manager.player2 })
                {
                    foreach (var slot in team.ActiveCardsSlots)
                    {
                        MatchStatsCard card = slot.Occupied ? slot.AttachedCard.MatchCard : null;
                        MatchStatsCard last;
                        _cards.TryGetValue(slot, out last);
                        // A card is out when its slot now shows another card or none, and no
                        // active slot of its team still holds it. This keeps a card that moves
                        // between slots from being logged as out. Removing it from _shown makes a
                        // later return log as coming in.
                        if (last != card && last != null && !team.ActiveCardsSlots.Any(s => s.Occupied && s.AttachedCard.MatchCard == last))
                        {
                            Debug.Log("  " + Name(last) + " is out");
                            _shown.Remove(last);
                        }
                        // The slot is recorded even when empty, so the next card to arrive is
                        // compared against null.
                        _cards[slot] = card;
                        if (card != null)
                        {
                            Show(card);
                        }
                    }
                }
            }

            private void Show(MatchStatsCard card)
            {
                // Index 11 holds the ability cooldown, or 0 when the card has no active ability.
                int[] now =
                {
                    card.Health, card.Attack, card.Armor, card.Shield, card.Spike, card.LifeDrain, card.Initiative,
                    card.AttacksNum, card.Poison, card.Stun, card.DefensePriority,
                    card.ActiveAbility != null ? card.ActiveAbility.Cooldown : 0
                };
                int[] before;
                // The first sight of a card logs its entry and adds one attack listener to it.
                if (!_shown.TryGetValue(card, out before))
                {
                    Debug.Log("  " + Name(card) + " comes in: health " + card.Health + ", attack " + card.Attack + ", armor " + card.Armor + ", initiative " + card.Initiative);
                    card.SignalBeforeAttack.AddListener(() => Debug.Log("  " + Name(card) + " attacks"));
                }
                else
                {
                    // A cooldown that goes up is read as the ability being used; going from 0 to
                    // 3, for example, logs a use. A falling cooldown logs nothing here.
                    if (now[11] > before[11])
                    {
                        Debug.Log("  " + Name(card) + " uses " + card.ActiveAbility.parentAbility.InfoAbility.Action);
                    }
                    // Each named stat that changed is logged, for example "Health 10 -> 7".
                    for (int i = 0; i < StatNames.Length; i++)
                    {
                        if (now[i] != before[i])
                        {
                            Debug.Log("  " + Name(card) + ": " + StatNames[i] + " " + before[i] + " -> " + now[i]);
                        }
                    }
                }
                // Stored after the comparison, so the next frame compares against this frame's
                // values.
                _shown[card] = now;
            }

            private string Name(MatchStatsCard card)
            {
                return card.card + (card.Team == Manager.player1 ? " (player)" : " (opponent)");
            }
        }
    }
}
