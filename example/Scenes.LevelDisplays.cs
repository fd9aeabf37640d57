/*
 * Builds the Level screen's star, score and ability-charge displays under the screen root and
 * drives them from the MatchManager each frame. AddLevelDisplays creates a LevelDisplays component
 * whose fields hold the child displays, including two star goals made by StarGoal. LevelDisplays
 * subscribes to the manager's battle start. There it resets its logging, sets up the class ability
 * charger and, for campaign levels with a star preset, the star displays. Update then charges the
 * ability, writes the score and the star goals, and logs the line when it changes. LateUpdate
 * hooks each newly seen card's damage pop-up and logs changes in heal pop-up text.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.View.Effect;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The Level screen's displays as its prefab placed them: the campaign match's two star goals,
    /// the stars it gave before and the stars met now, the score (a card knocked out is a goal), the
    /// charge of the player's class ability, and a damage pop-up on each card. They are filled with
    /// what the match gives, and what they show is written to the log.
    /// </summary>
    public static partial class Scenes
    {
        private static void AddLevelDisplays(Transform root, MatchManager manager)
        {
            // Manager must be set here, because OnEnable subscribes to Manager.OnStartBattle. The
            // root this is built under stays inactive until BuildLevelScreen finishes, so OnEnable
            // runs after these fields are filled.
            Make<LevelDisplays>("LevelDisplays", d =>
            {
                d.Manager = manager;
                d.Goals = new[] { StarGoal("StarGoal1", d.transform), StarGoal("StarGoal2", d.transform) };
                // Three star objects, Star1 to Star3. OnStartBattle counts the active ones after
                // SetVisibleStars to log the stars won before.
                d.Stars = Make<StarsController>("Stars", s => s.Stars = Enumerable.Range(1, 3).Select(i => new GameObject("Star" + i)).ToArray(), d.transform);
                d.StarsRequirement = Make<StarsRequirementController>("StarsRequirement", null, d.transform);
                d.Score = Make<ScoreDisplay>("Score", null, d.transform);
                d.Charger = Make<AbilityCharger>("AbilityCharger", null, d.transform);
            }, root);
        }

        private static StarRequirementDisplay StarGoal(string name, Transform parent)
        {
            return Make<StarRequirementDisplay>(name, g =>
            {
                // TextMeshProUGUI sits on the same object as Localize, because Update reads each
                // goal's text through g.Localize.GetComponent<TextMeshProUGUI>().
                var text = new GameObject("Text");
                text.transform.SetParent(g.transform, false);
                text.AddComponent<TextMeshProUGUI>();
                g.LocalizationParamsManager = text.AddComponent<I2.Loc.LocalizationParamsManager>();
                g.Localize = text.AddComponent<I2.Loc.Localize>();
                // The single Tick object is OnDisplays[0]. Update reads its active state as the
                // goal being met or not met.
                g.ToggleDisplays = Make<ToggleDisplays>("Done", t => t.OnDisplays = new[] { new GameObject("Tick") }, g.transform);
                // One term per requirement kind, for the requirement type that Update passes to
                // Setup; ParamID is set alongside them.
                g.WinTerm = new I2TermSelector { Term = "Match/StarWin" };
                g.MinGoalsTerm = new I2TermSelector { Term = "Match/StarMinGoals" };
                g.OpponentGoalsTerm = new I2TermSelector { Term = "Match/StarOpponentGoals" };
                g.MaxPlayersEliminated = new I2TermSelector { Term = "Match/StarPlayersEliminated" };
                g.ParamID = "VALUE";
            }, parent);
        }

        /// <summary>Feeds the displays from the match, frame by frame, and logs what they show.</summary>
        private class LevelDisplays : MonoBehaviour
        {
            public MatchManager Manager;
            public StarRequirementDisplay[] Goals;
            public StarsController Stars;
            public StarsRequirementController StarsRequirement;
            public ScoreDisplay Score;
            public AbilityCharger Charger;

            /// <summary>
            /// Cards whose damage pop-up listener has already been added. HashSet.Add returns false
            /// for a card seen before, so a card never gets a second listener, even when it shows
            /// up in another slot.
            /// </summary>
            private readonly HashSet<MatchStatsCard> _cards = new HashSet<MatchStatsCard>();
            /// <summary>
            /// The last heal pop-up text seen in each slot, so that only a change is logged.
            /// </summary>
            private readonly Dictionary<LevelTeamSlot, string> _heals = new Dictionary<LevelTeamSlot, string>();
            /// <summary>
            /// One preset per star goal, holding that goal as Requrement1 and a Win as Requrement2.
            /// It is built in OnStartBattle and read in Update.
            /// </summary>
            private MatchStarsPreset[] _goalAlone;
            /// <summary>
            /// The last logged display line. It is cleared at battle start, so the first frame of a
            /// new match logs again even if the line is unchanged.
            /// </summary>
            private string _shown;

            private void OnEnable()
            {
                Manager.OnStartBattle.AddListener(OnStartBattle);
            }

            private void OnDisable()
            {
                Manager.OnStartBattle.RemoveListener(OnStartBattle);
            }

            private void OnStartBattle()
            {
                _shown = null;
                // The opponent team is logged as JSON, one id and lvl pair per card.
                var opponent = Manager.Settings.OpponentTeam.Select(c => new OpponentTeamCard { id = c.CardID.ToString(), lvl = c.Level });
                Debug.Log("Opponent team: " + JsonConvert.SerializeObject(opponent));
                // The class ability comes from the first card of the player team: the ClassTag of
                // its definition picks the ability type. The charger is restarted, then
                // initialized with that ability's cooldown.
                var first = Manager.Settings.PlayerTeam[0].CardID;
                var ability = new Ability(CardDef.GetAbilityType(Singleton<LeveledCardPresets>.Instance.GetCardDefinition(first).ClassTag));
                Charger.Restart();
                Charger.Initialize(ability, ability.CoolDown);
                var campaign = Manager.Settings as CampaignLevelSettings;
                // The star displays are shown only for campaign levels with a star preset.
                // Stars.gameObject.activeSelf then serves as that test here and in Update, which
                // is why campaign is used without a null check inside those blocks.
                foreach (var go in new Component[] { Stars, StarsRequirement, Goals[0], Goals[1] })
                    go.gameObject.SetActive(campaign != null && campaign.MatchStarsPreset != null);
                if (Stars.gameObject.activeSelf)
                {
                    // Each goal alone beside the win, as the season's star count reads it.
                    _goalAlone = new[] { campaign.MatchStarsPreset.Requrement1, campaign.MatchStarsPreset.Requrement2 }.Select(r =>
                    {
                        var alone = ScriptableObject.CreateInstance<MatchStarsPreset>();
                        alone.Requrement1 = r;
                        alone.Requrement2 = new StarRequirement { RequirementType = StarRequirement.Requirement.Win };
                        return alone;
                    }).ToArray();
                    // UnlockedStars sets how many star objects are active, and the log line below
                    // counts them. RequiredStars is fixed at 3.
                    Stars.SetVisibleStars(campaign.UnlockedStars);
                    StarsRequirement.RequiredStars = 3;
                    Debug.Log("Stars won before in this match: " + Stars.Stars.Count(s => s.activeSelf));
                }
            }

            private void Update()
            {
                // There is nothing to show before the manager has settings.
                if (Manager.Settings == null)
                    return;
                // Charging runs only while the game runs and stops once Ready, so the charged line
                // is logged once per charge.
                if (Manager.RunningGame && !Charger.Ready)
                {
                    Charger.Charge();
                    if (Charger.Ready)
                        Debug.Log("Class ability " + Charger.Ability.Type + " charged after " + Charger.CurrentTime.ToString("0.0") + " s");
                }
                // A card the opponent loses is a goal for the player, and the reverse. With
                // player2 down 2 cards and player1 down 1, the score reads 2 - 1.
                int goals = Manager.player2.NumLostCards(), against = Manager.player1.NumLostCards();
                Score.Score1Field.text = goals.ToString();
                Score.Score2Field.text = against.ToString();
                string shown = "Score " + Score.Score1Field.text + " - " + Score.Score2Field.text;
                var campaign = Manager.Settings as CampaignLevelSettings;
                if (Stars.gameObject.activeSelf)
                {
                    // A goal counts as met when its goal-plus-win preset gives 3 stars for a won
                    // match at the current score.
                    for (int i = 0; i < 2; i++)
                    {
                        var goal = _goalAlone[i].Requrement1;
                        Goals[i].Setup(goal.RequirementType, goal.RequirementValue.ToString(), _goalAlone[i].CountStars(true, goals, against) == 3);
                    }
                    // OwnedStars is what the full preset would give if the match were won with
                    // this score.
                    StarsRequirement.OwnedStars = campaign.MatchStarsPreset.CountStars(true, goals, against);
                    shown += "; star goals: " + string.Join(", ", Goals.Select(g => g.Localize.GetComponent<TextMeshProUGUI>().text
                        + (g.ToggleDisplays.OnDisplays[0].activeSelf ? " (met)" : " (not met)")))
                        + "; stars if won now " + StarsRequirement.OwnedStarsText.text + "/" + StarsRequirement.RequiredStarsText.text;
                }
                // The line is logged only when it differs from the last one, so an unchanged score
                // and unchanged stars do not log every frame.
                if (shown != _shown)
                    Debug.Log(_shown = shown);
            }

            /// <summary>
            /// Each card that comes in shows its damage in its pop-up; a heal the card's effect shows
            /// is logged too.
            /// </summary>
            private void LateUpdate()
            {
                // Runs after Update each frame, over the active slots of both teams.
                foreach (var slot in Manager.player1.ActiveCardsSlots.Concat(Manager.player2.ActiveCardsSlots))
                {
                    var card = slot.Occupied ? slot.AttachedCard.MatchCard : null;
                    // This is the heal display's text. It is recorded for every slot each frame,
                    // but logged only for an occupied slot whose earlier recorded text differs, so
                    // the first sighting only records it.
                    var heal = ((MatchCardController)slot.AttachedCard).Effect.Health.Damage.text;
                    string shownHeal;
                    if (card != null && _heals.TryGetValue(slot, out shownHeal) && shownHeal != heal)
                        Debug.Log("  " + card.card + (card.Team == Manager.player1 ? " (player)" : " (opponent)") + " heal pop-up " + heal);
                    _heals[slot] = heal;
                    if (card == null || !_cards.Add(card))
                        continue;
                    // The pop-up was created inactive, so the search includes inactive children.
                    // The listener captures popup and name, then shows the damage and logs the
                    // pop-up's text each time the card takes damage.
                    var popup = slot.AttachedCard.GetComponentInChildren<DamageAnimDisplay>(true);
                    var name = card.card + (card.Team == Manager.player1 ? " (player)" : " (opponent)");
                    card.SignalAfterTakeDamage.AddListener(damage =>
                    {
                        popup.ShowDamage(damage);
                        Debug.Log("  " + name + " damage pop-up " + popup.Damage.text);
                    });
                }
            }
        }
    }
}
