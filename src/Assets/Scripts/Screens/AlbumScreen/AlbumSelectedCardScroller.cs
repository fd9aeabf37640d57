/*
 * Drives a button that scrolls the album to the next new card and then selects it. The screen
 * controller passes the current new cards in through SetNewCards, which hides the button when
 * there are none. A press computes a content position that puts the first new card just below the
 * top of the view. A coroutine then moves the content there at ScrollSpeed units per second. When
 * CardData reports that a card is no longer new, that card leaves the list, and the button hides
 * once the list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Windows;
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    [RequireComponent(typeof(Button))]
    public class AlbumSelectedCardScroller : MonoBehaviour
    {
        public ScrollRect Scroller;
        public RectTransform ContentPanel;
        public CardController CardToScrollTo;
        public List<CardController> NewCards;
        /// <summary>
        /// ScrollSpeed is in anchored-position units per second; DistanceToStop is how close the
        /// content must get to the target before scrolling ends.
        /// </summary>
        public float ScrollSpeed = 80f;
        public float DistanceToStop = 10f;
	    
        private Button _button;

        private void Awake()
        {
            // Cached in Awake, before OnEnable adds the click listener; RequireComponent makes
            // sure the Button exists.
            _button = GetComponent<Button>();
        }

	    private void OnEnable()
	    {
            _button.onClick.AddListener((ScrollToObject));
	        CardData.OnNewStateCancle += OnNewStateCancle;
	    }

		private void OnDisable()
        {
            _button.onClick.RemoveListener((ScrollToObject));
			CardData.OnNewStateCancle -= OnNewStateCancle;
		}

        public void SetNewCards(List<CardController> newCards)
        {
            // An empty or null list hides the button and leaves the earlier list in place.
            if (newCards == null || newCards.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            // Keeps the caller's list object, so the removals below also change that list.
            NewCards = newCards;
        }

        private void ScrollToObject()
        {
            // Always goes to the first new card in the list; each card leaves the list as it stops
            // being new.
            CardToScrollTo = NewCards[0];
            if (CardToScrollTo == null) return;
            var thisCardRect = CardToScrollTo.GetComponent<RectTransform>(); // for height of the card
            // Forces a layout pass so the card's position read below is current.
            Canvas.ForceUpdateCanvases();
            // Offset from the card to the content panel in the scroller's local space; only its y
            // is used.
            Vector2 relativePosition = Scroller.transform.InverseTransformPoint(ContentPanel.position) - Scroller.transform.InverseTransformPoint(thisCardRect.position);
            // Subtracting 0.7 of the card's height gives a y for the content position that leaves
            // some margin above the card.
            var bestPosition = ContentPanel.anchoredPosition.WithY(relativePosition.y - 0.7f * thisCardRect.rect.height);
            StartCoroutine(ScrollTowardsTheCard(bestPosition, CardToScrollTo));
        }

        private IEnumerator ScrollTowardsTheCard(Vector2 to, CardController selectedCard)
        {
            // A negative position is reset to 0.1 first, so the end check in the loop does not
            // stop at once.
            if (Scroller.verticalNormalizedPosition < 0)
            {
                Scroller.verticalNormalizedPosition = 0.1f;
            }
            while (Vector2.Distance(ContentPanel.anchoredPosition, to) > DistanceToStop)
            {
                // Stops when it runs past either end, so the card is selected even if not fully
                // reached.
                if (Scroller.verticalNormalizedPosition < 0f || Scroller.verticalNormalizedPosition > 1f)
                {
                    break;
                }
                // Moves at most ScrollSpeed × deltaTime per frame: at 80 units per second and 60
                // frames per second that is about 1.3 units.
                ContentPanel.anchoredPosition = Vector2.MoveTowards(ContentPanel.anchoredPosition, to, ScrollSpeed * Time.deltaTime);
                yield return null;
            }
	        
            // Selects the card whether the target was reached or scrolling stopped at an end.
            selectedCard.SelectCard();
        }

		private void OnNewStateCancle(CardData data)
	    {
            // The cancelled card is removed wherever it is in the list.
            NewCards.RemoveAll(card => CardData.GetCachedCardData(card.LinkedCardID) == data);
            if (NewCards.Count == 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
