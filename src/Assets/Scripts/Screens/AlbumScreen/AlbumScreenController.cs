/*
 * Runs the album screen and ties card clicks and actions to the team panel and the card stacks.
 * Clicking an active card that is not in the team makes it the pending _cardToChange and opens the
 * team slots for a change. Choosing a slot, or the Use action, puts it into the team, and the card
 * it replaces goes back to the album. RefreshScreen redraws team slots, stacks and the new-card
 * arrow when card data changes or the inventory loads. Upgrade and tutorial game events update
 * single cards or drive selections. Listeners are added in OnEnable and OnScreenReady and removed
 * in OnDisable and OnScreenClosing.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using Assets.Scripts.Windows.Tutorial.Confirm;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{    
    public class AlbumScreenController : PuppetBaseScreenController
    {
        [Header("References")]
        public AlbumTeamController TeamController;
		public AlbumSelectedCardScroller NewCardHintArrow;
        public Button GetMoreCardsButton;
        public Button InfoButton;
        public List<AlbumCardsStack> CardStacks;
        public GameObject InfoBubble;

        [Header("Tutorial")]
        public TutorialAlbumController AlbumController;

        public TutorialTask Tutorial1;
        public TutorialTask Tutorial2;

        public GameObject RootObject;

		/// <summary>
		/// _lastClickedCard lets the next click deselect the previous card; _cardToChange is the
		/// card waiting for a team slot while slots are open for change.
		/// </summary>
		private CardController _lastClickedCard;
		private CardController _cardToChange;
        private CardID tutorialSecurityCardId;

        /// <summary>
        /// Mirrors the InfoBubble's visibility and is reset on every enable.
        /// </summary>
        private bool _infoBubbleShowing;

        private void OnEnable()
        {
            _infoBubbleShowing = false;
			_lastClickedCard = null;
			CardController.SignalOnCardClick.AddListener(OnCardClick);
			CardController.SignalOnCardAction.AddListener(OnCardAction);
            TeamController.SignalOnTeamChanged.AddListener(OnTeamCardChanged);
            CardData.SignalNotifyChange.AddListener(RefreshScreen);
            if (GetMoreCardsButton != null)
            {
                GetMoreCardsButton.onClick.AddListener(OnGetMoreCardsClick);
            }
            if (InfoButton)
            {
                InfoButton.onClick.AddListener(OnInfoClick);
            }
        }

        private void OnDisable()
        {
            CardController.SignalOnCardClick.RemoveListener(OnCardClick);
            CardController.SignalOnCardAction.RemoveListener(OnCardAction);
            TeamController.SignalOnTeamChanged.RemoveListener(OnTeamCardChanged);
            CardData.SignalNotifyChange.RemoveListener(RefreshScreen);
            if (GetMoreCardsButton != null)
            {
                GetMoreCardsButton.onClick.RemoveListener(OnGetMoreCardsClick);
            }
            if (InfoButton)
            {
                InfoButton.onClick.RemoveListener(OnInfoClick);
            }
            // Leaving the screen with a change pending closes slot selection and returns the card
            // to its default, self-linked state.
            if (_cardToChange != null)
            {
                TeamController.DisableForChange();
                _cardToChange.SetDefaultState();
                _cardToChange.LinkSelf();
                _cardToChange = null;
            }
        }

        private void Start()
        {
			FillNewCardHintArrow();
		}

        /// <summary>
        /// Parameters: void.
        /// </summary>
        public override void PrepareScreen(params object[] list)
        {
            if (Tutorial1 != null && !HintsData.AlbumTutorial5Played)
            {
            }
            // Parameters are not read; preparing the screen is a full refresh.
            RefreshScreen();
        }

        public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // An upgrade event carries the CardID. It redraws that card's album view, then its
            // team slot and the team stats.
            if (eventID == UpgradeCardController.PropagationEventName && param != null)
            {
                CardID changedCardID = (CardID)param;
                UpdateCardState(GetCardFromStacks(changedCardID));
                TeamController.UpdateSlot(changedCardID);
                TeamController.UpdateTeamStats();
            }
            else if (eventID == AddPlayerToSlotTutorial.AddPlayerSlotTutID && param != null)
            {
                int lastAddPlayerSlotTut = (int)param;
                // Step 1 selects the default second card. Step 2 acts as if the Midfielder slot
                // was chosen with no previous card. OnTeamCardChanged reads _cardToChange, so step
                // 2 needs a pending card.
                if (lastAddPlayerSlotTut == 1)
                {
                    GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.DefaultSecond)).SelectCard();
                }
                else if (lastAddPlayerSlotTut == 2)
                {
                    OnTeamCardChanged(PlayerClassTag.Midfielder, CardID.Undefined);
                }
            }
            else if (eventID == UpgradePlayerTutorial.UpgradePlayerTutID && param != null)
            {
                int lastUpgradePlayerTut = (int)param;
                if (lastUpgradePlayerTut == 1)
                {
                    // The default card may be in the team or in the album, so the team is checked
                    // first.
                    var teamCard = TeamController.GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.Default));
                    if (teamCard == null)
                    {
                        teamCard = GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.Default));
                    }
                    teamCard.SelectCard();
                }
            }
            // Every event, handled or not, is reported as consumed.
            stopPropagation = true;
        }

        public void RefreshScreen()
        {
            // Team slots and stacks are updated before the arrow, which reads the stacks' linked
            // cards; the layout is rebuilt last.
            TeamController.UpdateSlots();

			for (int i = 0; i < CardStacks.Count; i++)
			{
				CardStacks[i].UpdateCardsState();
			}
			FillNewCardHintArrow();

            if (RootObject)
            {
                // Rebuilds the layout at once, so sizes and positions reflect the new parenting in
                // the same frame.
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(RootObject.transform as RectTransform);
            }
        }

        /// <summary>
        /// Searches every stack in order and returns the first view linked to the ID, or null. The
        /// stacks must already be initialized, since AttachedCards is null before that.
        /// </summary>
        public CardController GetCardFromStacks(CardID cardToFind)
        {
            for (int i = 0; i < CardStacks.Count; i++)
            {
                for (int j = 0; j < CardStacks[i].AttachedCards.Count; j++)
                {
                    CardController card = CardStacks[i].AttachedCards[j];
                    if (card.LinkedCardID == cardToFind)
                    {
                        return card;
                    }
                }
            }
            return null;
        }

        private void FillNewCardHintArrow()
        {
            if (NewCardHintArrow != null)
            {
                // The arrow is re-enabled each time; SetNewCards hides it again if there are no
                // new cards.
                if(!NewCardHintArrow.gameObject.activeSelf) NewCardHintArrow.gameObject.SetActive(true);
                var newCards = new List<CardController>();
                for (int i = 0; i < CardStacks.Count; i++)
                {
                    for (int j = 0; j < CardStacks[i].AttachedCards.Count; j++)
                    {
                        var card = CardStacks[i].AttachedCards[j];
                        var data = CardData.GetCachedCardData(card.LinkedCardID);
                        if(data != null && data.NewCard)
                            newCards.Add(card);
                    }
                }
                NewCardHintArrow.SetNewCards(newCards);
            }
        }

        private void UpdateCardState(CardController card)
        {
            if (card != null)
            {
                card.UpdateView(true);
            }
        }

		private void OnCardClick(CardController cardController)
        {
            // Any click first cancels a pending change, so clicking another album card swaps the
            // pending card.
            if (_cardToChange != null)
            {
				TeamController.DisableForChange();
                _cardToChange = null;
            }

			var cachedCard = Card.GetCachedCard(cardController.LinkedCardID);
			// Only cached, active cards outside the team become pending; their level stats and
			// class tag go to the team panel for the change.
			if (cachedCard != null && !cardController.InTeam && cardController.State == CardState.Active)
			{
                var levelStatistic = CardUpgradeConstants.GetLevelStats(cachedCard);
                TeamController.EnableForChange(levelStatistic, cachedCard.Definition.ClassTag);
                _cardToChange = cardController;
			}
            else if(cardController.InTeam)
            {
                TeamController.HideAdditions();
            }

			// A different card was selected before, so it is deselected; clicking the same card
			// leaves it selected.
			if (_lastClickedCard != null && _lastClickedCard != cardController)
			{
				_lastClickedCard.DeSelectCard();
			}
			_lastClickedCard = cardController;
		}

		private void OnCardAction(CardController cardController, CardController.CardAction cardAction)
		{
			if (cardAction == CardController.CardAction.Use)
			{
                var card = Card.GetCachedCard(cardController.LinkedCardID);
                // The Use action on a pending card puts it straight into the slot of its own
                // class, swapping out the card already there.
                if (_cardToChange != null && card != null)
				{
					var cardFromTeam = TeamController.GetCardFromTeam(card.Definition.ClassTag);
                    OnTeamCardChanged(card.Definition.ClassTag, cardFromTeam != null ? cardFromTeam.LinkedCardID : CardID.Undefined);
				}
			}
			// Opening an upgrade from the album closes slot selection and clears the selection.
			if (cardAction == CardController.CardAction.ShowUpgrade && cardController.InAlbum)
            {
                TeamController.DisableForChange();
                if (_lastClickedCard)
                {
                    _lastClickedCard.DeSelectCard();
                    _lastClickedCard = null;
                }
            }
            // Removal takes the card out of the team, restores its album view, and then unlinks
            // the controller that raised the action.
            if (cardAction == CardController.CardAction.Remove)
            {
                TeamController.RemoveCard(cardController.LinkedCardID);
                RenewCardInAlbum(cardController.LinkedCardID);
                cardController.UnlinkPlayer();
            }
		}

		/// <summary>
		/// _cardToChange must be set. The pending card is placed at the chosen position, reset and
		/// relinked, and the pending state is cleared. Then the previous occupant is restored;
		/// CardID.Undefined means the slot was empty.
		/// </summary>
		private void OnTeamCardChanged(PlayerClassTag chosenPosition, CardID previousCardInSlot)
		{
            TeamController.ChangeTeamCard(chosenPosition, _cardToChange.LinkedCardID);
            _cardToChange.SetDefaultState();
			_cardToChange.LinkSelf();
            _cardToChange = null;

            RenewCardInAlbum(previousCardInSlot);            
		}

        private void RenewCardInAlbum(CardID cardToRenew)
        {
            if (cardToRenew != CardID.Undefined)
            {
                var previousCard = GetCardFromStacks(cardToRenew);
                if (previousCard != null)
                {
                    // Marks the view as an album card outside the team, resets and relinks it, and
                    // reactivates its object.
                    previousCard.SimpleShow = false;
                    previousCard.InTeam = false;
                    previousCard.InAlbum = true;
                    previousCard.SetDefaultState();
                    previousCard.LinkSelf();
                    previousCard.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Same lookup as tutorial step 1 of the upgrade event, team first, then opens that card's
        /// upgrade window.
        /// </summary>
        private void OnUpgradePlayerCallback(WindowDetail wd, object context)
        {
            var teamCard = TeamController.GetCardFromTeam(CardIDUtils.ToEnum(CardIDUtils.Default));
            if (teamCard == null)
            {
                teamCard = GetCardFromStacks(CardIDUtils.ToEnum(CardIDUtils.Default));
            }
            teamCard.OpenUpgradeWindow();
        }

        public override void OnScreenReady()
		{
			base.OnScreenReady();
            // A fresh inventory load refreshes the whole screen while it is open; the tutorial
            // controller gets this screen to drive.
            PlayfabManager.Instance.SignalOnInventoryLoaded.AddListener(RefreshScreen);
            AlbumController.InitializeTutorial(this);
		}

		public override void OnScreenClosing()
		{
			base.OnScreenClosing();
            PlayfabManager.Instance.SignalOnInventoryLoaded.RemoveListener(RefreshScreen);
            // Saves positions when the screen closes.
            InventoryServer.Instance.SavePositions();
		}

        public override void OnScreenFocusChange(bool hasFocus)
		{
			base.OnScreenFocusChange(hasFocus);
			if (hasFocus)
			{
				// Logs a screen view each time the album gains focus.
				FirebaseManager.LogNewScreen(ScreenID.Album.ToString(), FirebaseManager.PuppetScreenClass.Menu);
			}
		}

		public void TutorialAlbumBtnWindowCallback(WindowDetail wd, object context)
        {
            OnboardingAnalytics.OnPlayerClicked();
            // Acts as a click on the card in the attacker slot, then marks this tutorial step as
            // played.
            TeamController.AttackerSlot.AttachedCard.View.OnClickEvent.Invoke();
            HintsData.AlbumTutorial2Played = true;
        }

        public void OnGetMoreCardsClick()
        {
            WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
        }

        public void OnInfoClick()
        {
            if (InfoBubble != null)
            {
                // Each press toggles the bubble; DeactivateInfoWindowFlag resets the flag without
                // hiding the bubble.
                _infoBubbleShowing = !_infoBubbleShowing;
                InfoBubble.gameObject.SetActive(_infoBubbleShowing);
            }
        }

        public void DeactivateInfoWindowFlag()
        {
            _infoBubbleShowing = false;
        }
    }
}
