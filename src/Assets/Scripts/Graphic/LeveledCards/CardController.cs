/*
 * Drives one card widget. It binds a card id to a CardView, fills the view's stats and state
 * visuals, and turns clicks into selection, action buttons, the upgrade window and static signals.
 * The id arrives through LinkCard. LinkCard may subscribe to the cached card's change event, then
 * calls UpdateView. UpdateView picks a data source from the context flags. It uses the cached card
 * for the player's own cards, MatchStatsCard values during a match, or level tables for simple and
 * opponent cards. OnEnable and OnDisable add and remove the same button listeners, and the two
 * static signals are shared by every instance.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Windows;
using static Assets.Scripts.Windows.UpgradeCardController;
using TMPro;
using UnityEngine;
using DorlaVia.Utils;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardController : MonoBehaviour
    {
        /// <summary>
        /// When true, Level returns _opponentLevel, UpdateView skips the cached-card path, and
        /// OnEnable does not hook the card-body click; SetAsOpponentCard sets it.
        /// </summary>
        public bool OpponentCard;
        /// <summary>
        /// Guards View.OnClickEvent so SelectCard is subscribed at most once, however often
        /// AttachClickEvent or DetachClickEvent is called.
        /// </summary>
        private bool _clickEventAttached;
        /// <summary>
        /// Makes SelectCardForGame act once until DeselectCardForGame clears it.
        /// </summary>
        private bool _selectedForGame;
        /// <summary>
        /// Set by SelectCard and cleared by DeSelectCard; while it is set and State is Active,
        /// UpdateView refreshes the Info and Upgrade button visibility.
        /// </summary>
        private bool _selectedInAlbum;
        private int _opponentLevel;
        [Space(5f)]
        public bool InTeam;
        public bool InBeforeLevel;
        public bool InAfterLevel;
        public bool InMatch;
        public bool InAlbum = true;
        public bool InStack;
        public bool InLeaguesWindow;
        /// <summary>
        /// Both are written by SetState(Card) from the upgrade progress and decide whether Info or
        /// Upgrade is offered.
        /// </summary>
        public bool ReadyToUpgrade;
        public bool MaxLevel;
        /// <summary>
        /// With SimpleShow set, UpdateView fills only level-table stats through SimpleFillData and
        /// keeps the legendary effects off.
        /// </summary>
        public bool SimpleShow;
        [Space(5f)]
        public CardView View;
        public CardID LinkedCardID;
        public MatchStatsCard MatchCard;
        /// <summary>
        /// Recomputed by DetermineState only for the player's own cards; opponent and match cards
        /// keep whatever value it already has.
        /// </summary>
        public CardState State = CardState.Locked;
        [Space(5f)]
        public float BeforeLevelSelOffset = 17f;
        private AlbumCardsStack _parentAlbumStack;
        /// <summary>
        /// When true, SelectCard skips inline selection and takes the branch that opens the upgrade
        /// window or calls StackUse.
        /// </summary>
        public bool OnClickOpensUpgradeWindow;

        private int _qualityValueOverride = -1;

        /// <summary>
        /// Checked in priority order: match card level, opponent level, a fixed 1 in the leagues
        /// window, then the cached card's level. For example, an owned level-5 card shown in the
        /// leagues window with no MatchCard reports 1.
        /// </summary>
        private int Level
        {
            get
            {
                if (MatchCard != null)
                {
                    return MatchCard.Level;
                }

                if (OpponentCard)
                {
                    return _opponentLevel;
                }
                
                if (InLeaguesWindow)
                {
                    return 1;
                }
                
                // Own cards read the shared cache on every access, so an upgrade is reflected on
                // the next redraw without relinking.
                var card = Card.GetCachedCard(LinkedCardID);
                return card.Data.Level;
            }
        }

        /// <summary>
        /// Payload of SignalOnCardAction, telling listeners which action the sending card
        /// triggered.
        /// </summary>
        public enum CardAction
        {
            Use,
            Remove,
            SelectForGame,
            ShowUpgrade
        }

        /// <summary>
        /// Static, so one signal serves every CardController; listeners receive all cards' events
        /// and tell them apart by the controller argument.
        /// </summary>
        private static readonly Signal<CardController> _signalOnCardClick = new Signal<CardController>();
        private static readonly Signal<CardController, CardAction> _signalOnCardAction = new Signal<CardController, CardAction>();

        public static Signal<CardController> SignalOnCardClick
        {
            get { return _signalOnCardClick; }
        }

        public static Signal<CardController, CardAction> SignalOnCardAction
        {
            get { return _signalOnCardAction; }
        }

        /// <summary>
        /// Reads false, and assignment does nothing, when View or its Button is missing.
        /// </summary>
        public bool Interactable
        {
            get { return View != null && View.Button != null && View.Button.enabled; }
            set
            {
                if (View != null && View.Button != null)
                    View.Button.enabled = value;
            }
        }

        /// <summary>
        /// Runs on each enable; OnDisable removes the same handlers, so repeated enable/disable
        /// cycles do not stack listeners. The sub-buttons are wired even for opponent and
        /// after-level cards, which only lose the card-body click.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (View != null)
            {
                if (!OpponentCard && !InAfterLevel)
                    AttachClickEvent();

                if (View.InfoButton != null)
                    View.InfoButton.onClick.AddListener(OnInfoUpgradeButtonClicked);
    
                if (View.UpgradeButton != null)
                    View.UpgradeButton.onClick.AddListener(OnInfoUpgradeButtonClicked);
    
                if (View.UseButton != null)
                    View.UseButton.onClick.AddListener(OnUseButtonClicked);
    
                if (View.RemoveButton != null)
                    View.RemoveButton.onClick.AddListener(OnRemoveButtonClicked);
            }
        }

        /// <summary>
        /// Detaching is unconditional because DetachClickEvent does nothing if the click was never
        /// attached.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (View != null)
            {
                DetachClickEvent();
                if (View.InfoButton != null)
                    View.InfoButton.onClick.RemoveListener(OnInfoUpgradeButtonClicked);

                if (View.UpgradeButton != null)
                    View.UpgradeButton.onClick.RemoveListener(OnInfoUpgradeButtonClicked);

                if (View.UseButton != null)
                    View.UseButton.onClick.RemoveListener(OnUseButtonClicked);

                if (View.RemoveButton != null)
                    View.RemoveButton.onClick.RemoveListener(OnRemoveButtonClicked);
            }
        }

        /// <summary>
        /// Requires View to be non-null because it subscribes on View directly.
        /// </summary>
        public void AttachClickEvent()
        {
            if (!_clickEventAttached)
            {
                View.OnClickEvent += SelectCard;
                _clickEventAttached = true;
            }
        }

        public void DetachClickEvent()
        {
            if (_clickEventAttached)
            {
                View.OnClickEvent -= SelectCard;
                _clickEventAttached = false;
            }
        }

        /// <summary>
        /// Call this before LinkCard or UpdateView so Level and the view pick the opponent path.
        /// </summary>
        public void SetAsOpponentCard(int level)
        {
            _opponentLevel = level;
            OpponentCard = true;
        }

        /// <summary>
        /// An Undefined id is ignored, so the previous link stays. The previous subscription is
        /// removed first, which leaves at most one OnPlayerChange handler. It subscribes only
        /// outside the before-level screen and in album, team or leagues contexts, then redraws.
        /// </summary>
        public virtual void LinkCard(CardID cardID)
        {
            if (cardID == CardID.Undefined)
            {
                return;
            }

            // Must run before LinkedCardID is overwritten, because UnlinkPlayer looks up the old
            // card to remove the handler.
            UnlinkPlayer();

            LinkedCardID = cardID;

            if (!InBeforeLevel)
            {
                if (InAlbum || InTeam || InLeaguesWindow)
                {
                    var card = Card.GetCachedCard(LinkedCardID);
                    if (card != null)
                    {
                        card.OnPlayerChange += OnPlayerChanged;
                    }
                }
            }

            UpdateView();
        }

        /// <summary>
        /// Re-links the current id and redraws. Because LinkCard unlinks first, this does not
        /// duplicate the change handler.
        /// </summary>
        public void LinkSelf()
        {
            LinkCard(LinkedCardID);
        }

        /// <summary>
        /// Uses the same flag test as LinkCard, so it removes the handler LinkCard added. It reads
        /// the flags at call time, so they must match those in force when the card was linked. The
        /// id is cleared even when no handler is removed.
        /// </summary>
        public virtual void UnlinkPlayer()
        {
            if (!InBeforeLevel)
            {
                if (InAlbum || InTeam || InLeaguesWindow)
                {
                    var card = Card.GetCachedCard(LinkedCardID);
                    if (card != null)
                    {
                        card.OnPlayerChange -= OnPlayerChanged;
                    }
                }
            }

            LinkedCardID = CardID.Undefined;
        }

        /// <summary>
        /// Own cards (not opponent, no MatchCard) get DetermineState from the cache and then either
        /// full data plus SetState(Card) or SimpleFillData. Other cards get match stats if a
        /// MatchCard exists, then SetState(definition, Level) or SimpleFillData. The selection and
        /// leagues blocks at the end run even when no id is linked.
        /// </summary>
        public virtual void UpdateView(bool allowAnimatedHealth = true)
        {
            if (LinkedCardID != CardID.Undefined && View != null)
            {
                var definition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(LinkedCardID);
                if (definition == null)
                {
                    Debug.LogError("d");
                }

                View.AvatarController.SetPlayer(definition.AvatarDefinition);

                if (View.CardBackground != null)
                {
                    View.CardBackground.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(definition.RarityTag);
                }

                // The rarity enum's integer feeds the Animator "Rarity" parameter. Locked own
                // cards outside the leagues window override it to 0.
                int rarityAnimInt = (int) definition.RarityTag;

                if (!OpponentCard && MatchCard == null)
                {
                    var card = Card.GetCachedCard(LinkedCardID);
                    DetermineState(card);

                    if (!SimpleShow)
                    {
                        UpdateCardDataView(card);
                        SetState(card);
                        if (!card.Unlocked && !InLeaguesWindow)//Locked cards are played with base crest
                            rarityAnimInt = 0;

                        if (View.RibbonNew != null)
                        {
                            View.RibbonNew.SetActive(card.Data.NewCard);
                        }
                    }
                    else
                    {
                        SimpleFillData(card.Definition, Level);
                    }
                }
                else
                {
                    // Inverted into firstInit. The default call passes false, so only the current
                    // cooldown is updated. UpdateView(false) passes true, which also sets the
                    // ability's full cooldown length and the health display's first-init mode.
                    if (MatchCard != null && !SimpleShow)
                    {
                        UpdateMatchCardData(MatchCard, !allowAnimatedHealth);
                    }

                    if (!SimpleShow)
                    {
                        SetState(definition, Level);
                    }
                    else
                    {
                        SimpleFillData(definition, Level);
                    }
                }

                if (View.LegendaryShine != null)
                {
                    // Both legendary objects are on only for Legendary rarity outside SimpleShow,
                    // and off otherwise.
                    View.LegendaryShine.SetActive(definition.RarityTag == PlayerRarityTag.Legendary && !SimpleShow);
                }

                if (View.Shining != null)
                {
                    View.Shining.SetActive(definition.RarityTag == PlayerRarityTag.Legendary && !SimpleShow);
                }

                if (View.RarityAnimator != null)
                {
                    View.RarityAnimator.SetInteger("Rarity", rarityAnimInt);
                }
                else
                {
                    Debug.LogWarning("Rarity animator not assigned!");
                }

                if (View.Name)
                {
                    View.Name.text = definition.GetLocalizedName();
                    var colour = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(definition.RarityTag);
                    // The name object is switched on only for non-empty text and is never switched
                    // off here, so a name shown earlier stays visible.
                    if (View.Name.text != string.Empty)
                    {
                        View.Name.gameObject.SetActive(true);
                    }
                }
            }

            // Keeps the action buttons of a selected card in step with the ReadyToUpgrade and
            // MaxLevel values that SetState has just recomputed.
            if (State == CardState.Active && _selectedInAlbum)
            {
                if (View.InfoButton != null)
                    View.InfoButton.gameObject.SetActive(!ReadyToUpgrade);

                if (View.UpgradeButton != null)
                    View.UpgradeButton.gameObject.SetActive(ReadyToUpgrade && !MaxLevel);
            }
            
            // Applied last, so in the leagues window it overrides anything SetState turned on,
            // whatever the state.
            if (InLeaguesWindow)
            {
                if (View.ProgressBar != null)
                    View.ProgressBar.gameObject.SetActive(false);

                if (View.LockGO != null)
                    View.LockGO.gameObject.SetActive(false);

                if (View.ShadowImage != null)
                    View.ShadowImage.gameObject.SetActive(false);

                if (View.LevelTextGO != null)
                    View.LevelTextGO.gameObject.SetActive(false);

                if (View.NotFoundGO != null)
                    View.NotFoundGO.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only health, damage and initiative come from the level table, and the other stat
        /// displays are reset to their defaults. The progress bar is hidden and the given level is
        /// printed. In the album, SetState(Card) then runs and can turn the bar back on for Active
        /// cards.
        /// </summary>
        private void SimpleFillData(CardDefinition cardDefinition, int level)
        {
            var stats = CardUpgradeConstants.GetFighterLevelStats(cardDefinition.CardID, level);
            
            if (View != null)
            {
                if (View.Health != null)
                {
                    View.Health.Set(stats.Health);
                }

                if (View.Attack != null)
                {
                    View.Attack.Set(stats.Damage);
                }

                if (View.Initiative != null)
                {
                    View.Initiative.Set(stats.Initiative);
                }
            }

            HideValue(View.Armor);
            HideValue(View.Shield);
            HideValue(View.Spike);

            HideValue(View.LifeDrain);
            HideValue(View.AttacksNum);
            HideValue(View.TauntBreak);
            HideValue(View.IgnorTaunt);
            HideValue(View.StealthHunter);
            HideValue(View.DefensPriority);

            if (View.ClassImage != null)
            {
                View.ClassImage.gameObject.SetActive(true);
                View.ClassImage.sprite = Singleton<LeveledCardPresets>.Instance.GetPlayerClassSprite(cardDefinition.ClassTag);
            }

            if (View.ActiveAbility)
            {
                View.ActiveAbility.SetImage(Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(cardDefinition));
                View.ActiveAbility.ShowOnly();
            }

            if (View.ProgressBar)
            {
                View.ProgressBar.gameObject.SetActive(false);
            }

            if (View.LevelNumText)
            {
                View.LevelNumText.text = level.ToString();
            }

            if (InAlbum)
            {
                var card = Card.GetCachedCard(cardDefinition.CardID);
                SetState(card);
            }
        }

        /// <summary>
        /// Resets a stat display to its own DefaultValue; a missing display, by Unity's null test,
        /// is skipped.
        /// </summary>
        private void HideValue(CardDetailInfoDisplay display)
        {
            if (display)
            {
                display.Set(display.DefaultValue);
            }
        }

        /// <summary>
        /// Mixes level-scaled values (health, damage, armor, initiative) from the upgrade table at
        /// the current Level with fixed per-definition values (shield, spike, drain, attack count,
        /// taunt, stealth).
        /// </summary>
        private void UpdateCardDataView(Card card)
        {
            var stats = CardUpgradeConstants.GetFighterLevelStats(LinkedCardID, Level);
            var definition = card.Definition;

            if (View.Health)
            {
                View.Health.Set(stats.Health);
            }
            if (View.Attack)
            {
                var attackType = (int) definition.AttackType;
                // The attack type is passed as its integer alongside the damage value.
                View.Attack.Set(stats.Damage, attackType);
            }
            if (View.Armor)
            {
                View.Armor.Set(stats.Armor);
            }
            if (View.Shield)
            {
                View.Shield.Set(definition.Shield);
            }
            if (View.Spike)
            {
                View.Spike.Set(definition.Spike);
            }

            if (View.LifeDrain)
            {
                View.LifeDrain.Set(definition.LifeDrain);
            }
            if (View.AttacksNum)
            {
                View.AttacksNum.Set(definition.NumOfAttack);
            }
            if (View.TauntBreak)
            {
                View.TauntBreak.SetPercent(definition.TauntBreak);
            }
            if (View.IgnorTaunt)
            {
                View.IgnorTaunt.Set(definition.IgnoreTaunt);
            }
            if (View.StealthHunter)
            {
                View.StealthHunter.Set(definition.StealthHunter);
            }
            if (View.Initiative)
            {
                View.Initiative.Set(stats.Initiative);
            }

            if (View.DefensPriority)
            {
                // Collapses the priority to three slots by sign: positive gives 2, zero gives 1,
                // negative gives 0. For example, -3 gives 0 and 5 gives 2. SetObjectActive then
                // selects that slot.
                int value = definition.DefensePriority;
                if (value > 0)
                {
                    value = 2;
                }
                else if (value < 0)
                {
                    value = 0;
                }
                else
                {
                    value = 1;
                }

                View.DefensPriority.SetObjectActive(value, true);
            }

            if (View.ActiveAbility)
            {
                View.ActiveAbility.SetImage(Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(definition));
                View.ActiveAbility.ShowOnly();
            }
        }

        /// <summary>
        /// Shows live match values. When the health display is the health subtype, it also receives
        /// max health and firstInit; otherwise only the current health is set.
        /// </summary>
        private void UpdateMatchCardData(MatchStatsCard matchCard, bool firstInit = false)
        {
            if (View.Health)
            {
                var healthDisplay = View.Health as CardDetailInfoDisplayHealth;
                if (healthDisplay)
                {
                    healthDisplay.SetHealth(matchCard.Health, matchCard.MaxHealth, firstInit);
                }
                else
                {
                    View.Health.Set(matchCard.Health);
                }
            }

            if (View.Attack)
            {
                var attackType = (int) matchCard.AttackType;
                View.Attack.Set(matchCard.Attack, attackType);
            }
            if (View.Armor)
            {
                View.Armor.Set(matchCard.Armor);
            }
            if (View.Shield)
            {
                View.Shield.Set(matchCard.Shield);
            }
            if (View.Spike)
            {
                View.Spike.Set(matchCard.Spike);
            }

            if (View.LifeDrain)
            {
                View.LifeDrain.Set(matchCard.LifeDrain);
            }
            if (View.AttacksNum)
            {
                View.AttacksNum.Set(matchCard.AttacksNum);
            }
            if (View.TauntBreak)
            {
                View.TauntBreak.SetPercent(matchCard.TauntBreak);
            }
            if (View.IgnorTaunt)
            {
                View.IgnorTaunt.Set(matchCard.IgnoreTaunt);
            }
            if (View.StealthHunter)
            {
                View.StealthHunter.Set(matchCard.StealthHunter);
            }
            if (View.Initiative)
            {
                View.Initiative.Set(matchCard.Initiative);
            }

            if (View.DefensPriority)
            {
                // Same sign mapping as in UpdateCardDataView: positive gives 2, zero 1, negative
                // 0.
                int value = MatchCard.DefensePriority;
                if (value > 0)
                {
                    value = 2;
                }
                else if (value < 0)
                {
                    value = 0;
                }
                else
                {
                    value = 1;
                }

                View.DefensPriority.SetObjectActive(value, true);
            }

            if (View.ActiveAbility)
            {
                // With an ability, the icon is shown and its current cooldown set on every update,
                // while the full length is set only on first init. Without one, the image is
                // cleared and the object hidden.
                if (MatchCard.ActiveAbility != null)
                {
                    View.ActiveAbility.gameObject.SetActive(true);
                    View.ActiveAbility.SetImage(Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(MatchCard.ActiveAbility.parentAbility.InfoAbility.Action));
                    if (firstInit)
                    {
                        View.ActiveAbility.SetFullCooldownLength(MatchCard.ActiveAbility.FullCooldownLength);
                    }

                    View.ActiveAbility.SetCooldown(MatchCard.ActiveAbility.Cooldown);
                }
                else
                {
                    View.ActiveAbility.SetImage(null);
                    View.ActiveAbility.gameObject.SetActive(false);
                }
            }
            if (View.Poison)
            {
                // Poison is shown negated; a poison value of 3 displays as -3.
                View.Poison.Set(-matchCard.Poison);
            }
            if (View.Stun)
            {
                View.Stun.Set(matchCard.Stun);
            }
        }

        /// <summary>
        /// Gives the widget the shadowed "not found" look and hides the selector, buttons, class
        /// icon and team marker. State is left unchanged.
        /// </summary>
        public void SetDefaultState()
        {
            if (View.ShadowImage != null)
                View.ShadowImage.gameObject.SetActive(true);

            if (View.LevelTextGO != null)
                View.LevelTextGO.SetActive(false);

            if (View.ProgressBar != null)
                View.ProgressBar.gameObject.SetActive(false);

            if (View.NotFoundGO != null)
                View.NotFoundGO.gameObject.SetActive(true);

            if (View.Selector != null)
                View.Selector.gameObject.SetActive(false);

            if (View.ButtonsRoot != null)
                View.ButtonsRoot.SetActive(false);

            if (View.ClassImage != null)
                View.ClassImage.gameObject.SetActive(false);

            if (View.InTeamImage != null)
                View.InTeamImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// The first call records the selection through CardUtils and dispatches SelectForGame.
        /// Later calls do nothing until DeselectCardForGame.
        /// </summary>
        public void SelectCardForGame()
        {
            if (!_selectedForGame)
            {
                CardUtils.SelectCard(LinkedCardID);
                _signalOnCardAction.Dispatch(this, CardAction.SelectForGame);
                _selectedForGame = true;
            }
        }

        public void DeselectCardForGame()
        {
            _selectedForGame = false;
        }

        /// <summary>
        /// Unlocked and owned gives InTeam when the card fills a campaign slot and is shown in the
        /// album but not after a level, and Active otherwise. Unlocked but not owned gives
        /// NonActive, and anything else gives Locked.
        /// </summary>
        private void DetermineState(Card card)
        {
            if (card.Unlocked && card.Data.Owned)
            {
                if (IsInTeam() && InAlbum && !InAfterLevel)
                    State = CardState.InTeam;
                else
                    State = CardState.Active;
            }
            else if (card.Unlocked && !card.Data.Owned)
            {
                State = CardState.NonActive;
            }
            else
            {
                State = CardState.Locked;
            }
        }

        /// <summary>
        /// InTeam, and any state other than Active, NonActive or Locked, falls to the last branch,
        /// which deactivates the whole widget. A team member is therefore hidden in the album list.
        /// </summary>
        private void SetState(Card player)
        {
            if (State == CardState.Active)
            {
                if (View.ShadowImage != null)
                    View.ShadowImage.gameObject.SetActive(false);

                if (View.ClassImage != null)
                {
                    View.ClassImage.gameObject.SetActive(true);
                    View.ClassImage.sprite = Singleton<LeveledCardPresets>.Instance.GetPlayerClassSprite(player.Definition.ClassTag);
                }
                
                if (View.LevelTextGO != null)
                    View.LevelTextGO.SetActive(true);

                if (View.ProgressBar != null)
                {
                    // Upgradable cards show owned against needed for the next level. For example,
                    // 12 owned against 10 needed sets ReadyToUpgrade. Otherwise the bar is filled
                    // and MaxLevel is set; this method only ever sets MaxLevel to true.
                    if (CardUpgradeConstants.IsUpgradable(player))
                    {
                        int owned = player.Data.NumOfCardsOwned;
                        int needed = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(player.Data.Level + 1);
                        View.ProgressBar.SetupProgressBar(owned, needed);
                        ReadyToUpgrade = owned >= needed;
                    }
                    else
                    {
                        View.ProgressBar.SetProgressBarToMax();
                        ReadyToUpgrade = false;
                        MaxLevel = true;
                    }

                    View.ProgressBar.gameObject.SetActive(true);
                }

                if (View.NotFoundGO != null)
                    View.NotFoundGO.gameObject.SetActive(false);

                if (View.LevelNumText != null)
                    View.LevelNumText.text = player.Data.Level.ToString();
                
                if (View.LockGO != null)
                    View.LockGO.gameObject.SetActive(false);
            }
            else if (State == CardState.NonActive)
            {
                if (View.ClassImage != null)
                {
                    View.ClassImage.gameObject.SetActive(true);
                    View.ClassImage.sprite = Singleton<LeveledCardPresets>.Instance.GetPlayerClassSprite(player.Definition.ClassTag);
                }
                
                if (View.ShadowImage != null)
                    View.ShadowImage.gameObject.SetActive(true);

                if (View.LevelTextGO != null)
                    View.LevelTextGO.SetActive(false);

                if (View.ProgressBar != null)
                    View.ProgressBar.gameObject.SetActive(false);

                if (View.NotFoundGO != null)
                    View.NotFoundGO.gameObject.SetActive(true);

                if (View.LockGO != null)
                    View.LockGO.gameObject.SetActive(false);
            }
            else if (State == CardState.Locked)
            {
                if (View.ClassImage != null)
                {
                    View.ClassImage.gameObject.SetActive(true);
                    View.ClassImage.sprite = Singleton<LeveledCardPresets>.Instance.GetPlayerClassSprite(player.Definition.ClassTag);
                }
                
                if (View.ShadowImage != null)
                    View.ShadowImage.gameObject.SetActive(true);

                if (View.LevelTextGO != null)
                    View.LevelTextGO.SetActive(false);

                if (View.ProgressBar != null)
                    View.ProgressBar.gameObject.SetActive(false);

                if (View.NotFoundGO != null)
                    View.NotFoundGO.gameObject.SetActive(false);

                if (View.LockGO != null)
                    View.LockGO.gameObject.SetActive(true);

                // Locked cards show the arena from which they become available.
                if (View.OpenFromCmp != null)
                {
                    var def = player.Definition;
                    if (def != null)
                    {
                        View.OpenFromCmp.text = def.AvailableFromArena.ToString();
                    }
                }
            }
            else
            {
                if (View.ClassImage != null)
                {
                    View.ClassImage.gameObject.SetActive(true);
                    View.ClassImage.sprite = Singleton<LeveledCardPresets>.Instance.GetPlayerClassSprite(player.Definition.ClassTag);
                }
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Used for opponent and match cards: always the active look, with no progress bar or lock
        /// handling. A level of 0 or less hides the level number.
        /// </summary>
        private void SetState(CardDefinition cardDefinition, int level)
        {
            if (View.ShadowImage != null)
                View.ShadowImage.gameObject.SetActive(false);

            if (View.ClassImage != null)
            {
                View.ClassImage.gameObject.SetActive(true);
                View.ClassImage.sprite = Singleton<LeveledCardPresets>.Instance.GetPlayerClassSprite(cardDefinition.ClassTag);
            }

            if (View.LevelTextGO != null)
                View.LevelTextGO.SetActive(true);

            if (View.NotFoundGO != null)
                View.NotFoundGO.gameObject.SetActive(false);

            if (View.LevelNumText != null)
            {
                if (level > 0)
                {
                    View.LevelNumText.enabled = true;
                    View.LevelNumText.text = level.ToString();
                }
                else
                {
                    View.LevelNumText.enabled = false;
                }
            }
        }

        /// <summary>
        /// Any change type triggers a full redraw; the arguments are not used.
        /// </summary>
        private void OnPlayerChanged(Card player, CardChangeType changeType)
        {
            UpdateView();
        }

        /// <summary>
        /// Does nothing unless the card is selected. It then hides the buttons and the selector.
        /// </summary>
        public void DeSelectCard()
        {
            if (_selectedInAlbum)
            {
                _selectedInAlbum = false;
                if (View.ButtonsRoot != null &&
                    View.ButtonsRoot.activeInHierarchy)
                    View.ButtonsRoot.SetActive(false);

                if (View.Selector != null)
                    View.Selector.SetActive(false);
            }
        }

        /// <summary>
        /// Dispatches the click signal, shows the selector and clears the New flag, but does not
        /// set _selectedInAlbum.
        /// </summary>
        public void UseCard()
        {
            _signalOnCardClick.Dispatch(this);
            if (View.Selector != null)
                View.Selector.SetActive(true);

            var data = CardData.GetCachedCardData(LinkedCardID);
            if(data!=null)
                if (data.NewCard == true)
                    data.NewCard = false;
        }

        /// <summary>
        /// The inline branch runs only for an Active card that is not yet selected and does not
        /// open the upgrade window on click. Every other case goes to StackUse for stack cards and
        /// to the upgrade window for the rest, including locked, non-active and already-selected
        /// cards. Outside a match that branch also clears New and marks the card selected.
        /// </summary>
        public void SelectCard()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (State == CardState.Active && !_selectedInAlbum && !OnClickOpensUpgradeWindow)
            {
                _signalOnCardClick.Dispatch(this);
                if (View.ButtonsRoot != null)
                    View.ButtonsRoot.SetActive(true);

                if (View.InfoButton != null)
                    View.InfoButton.gameObject.SetActive(!ReadyToUpgrade);

                if (View.UpgradeButton != null)
                    View.UpgradeButton.gameObject.SetActive(ReadyToUpgrade && !MaxLevel);

                if (View.UseButton != null)
                    View.UseButton.gameObject.SetActive(!InTeam);

                // Remove is offered only for team cards outside the before-level and after-level
                // screens while more than one slot is occupied, the same slot limit RemoveCard
                // checks.
                if (View.RemoveButton != null)
                    View.RemoveButton.gameObject.SetActive(InTeam && !InBeforeLevel && !InAfterLevel && CardUtils.GetNumOfOccupiedTeamSlots() > 1);

                if (View.Selector != null)
                    View.Selector.SetActive(true);

                var data = CardData.GetCachedCardData(LinkedCardID);
                if(data!=null)
                if (data.NewCard == true)
                    data.NewCard = false;

                _selectedInAlbum = true;
            }
            else
            {
                if (InStack)
                {
                    StackUse();
                }
                else
                {
                    OpenUpgradeWindow();
                }
                if(!InMatch)
                {
                    var data = CardData.GetCachedCardData(LinkedCardID);
                    if (data != null)
                        if (data.NewCard == true)
                            data.NewCard = false;

                    _selectedInAlbum = true;
                }
            }
        }

        /// <summary>
        /// An empty hook for stack cards, reached from SelectCard when InStack is set.
        /// </summary>
        protected virtual void StackUse()
        {

        }

        private void OnInfoUpgradeButtonClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            OpenUpgradeWindow();
        }

        /// <summary>
        /// Hides the buttons and leaves the actual handling to listeners of the Use action.
        /// </summary>
        private void OnUseButtonClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (View.ButtonsRoot != null)
                View.ButtonsRoot.SetActive(false);

            _signalOnCardAction.Dispatch(this, CardAction.Use);
        }

        private void OnRemoveButtonClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            RemoveCard();
        }

        /// <summary>
        /// Only dispatches Remove; listeners perform the removal.
        /// </summary>
        public void RemoveCard()
        {
            //Do not deattach a card when minimum number of cards is in a team!
            if (CardUtils.GetNumOfOccupiedTeamSlots() > 1)
            {
                _signalOnCardAction.Dispatch(this, CardAction.Remove);
            }
        }

        /// <summary>
        /// True when the linked id fills any of the eight campaign slots, main or alternate.
        /// </summary>
        private bool IsInTeam()
        {
            return CampaignGlobalData.AttackerEnumID == LinkedCardID ||
                CampaignGlobalData.DefenderEnumID == LinkedCardID ||
                CampaignGlobalData.MidfielderEnumID == LinkedCardID ||
                CampaignGlobalData.GoalKeeperEnumID == LinkedCardID ||
                CampaignGlobalData.AltAttackerEnumID == LinkedCardID ||
                CampaignGlobalData.AltDefenderEnumID == LinkedCardID ||
                CampaignGlobalData.AltMidfielderEnumID == LinkedCardID ||
                CampaignGlobalData.AltGoalKeeperEnumID == LinkedCardID;
        }

        /// <summary>
        /// Passes the linked id, the current Level and this controller to the upgrade window, then
        /// dispatches ShowUpgrade after the open call.
        /// </summary>
        public void OpenUpgradeWindow()
        {
            WindowDetail parentWindowDetail = WindowManager.GetParentWindowDetail(this.gameObject);
            Scripts.Core.Game.WindowMgr.OpenWindow(WindowID.UpgradeWindow, WindowManager.GetParentWindowDetail(this.gameObject), new UpgradeCardInfoWrapper(this.LinkedCardID, false, this.Level, this, 0), null, null);
            _signalOnCardAction.Dispatch(this, CardAction.ShowUpgrade);
        }
    }
}
