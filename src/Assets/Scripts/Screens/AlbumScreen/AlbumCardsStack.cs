/*
 * Sorts the card views under one album stack into a found group and a locked group, and shows an
 * owned/total count. The first UpdateCardsState call runs InitializeCardsState. It collects the
 * child CardControllers and matches their number to the available card IDs, cloning the first view
 * or disabling extras. It then links each view to a card, owned cards first. Later calls run
 * RefreshCardsState, which relinks each view and reparents it by ownership. GetNumOfUpgrades sums
 * the levels gained by owned cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumCardsStack : MonoBehaviour
	{
		/// <summary>
		/// Stays null until the first UpdateCardsState; the screen controller iterates it to find
		/// and scan card views.
		/// </summary>
		public List<CardController> AttachedCards { get; private set; }

		public Transform FoundCardsLayoutGroup;
		public Transform LockedCardsLayoutGroup;
		public PlayerOriginTag OriginTag;
		[Space(5f)]
		public I2TermSelector OriginName;
		public I2.Loc.Localize OriginText;
		public TextMeshProUGUI CardStats;

		private void OnEnable()
		{
			// Fill origin name inside header
			if (OriginText != null)
			{
				// Applies the header term on every enable.
				OriginText.SetTerm(OriginName.Term);
			}
            UpdateCardsState();
		}

		private void Update()
		{
		}

		public void UpdateCardsState()
		{
			// The first call, or a call with an empty list, does the full setup instead of a
			// refresh.
			if (AttachedCards == null || AttachedCards.Count < 1)
			{
				InitializeCardsState();
				return;
			}
			RefreshCardsState();
		}

		private void RefreshCardsState()
		{
			var foundCount = 0;
			var lockedCount = 0;
			for (int i = 0; i < AttachedCards.Count; i++)
			{
				AttachedCards[i].LinkSelf();
				var cachedCardData = CardData.GetCachedCardData(AttachedCards[i].LinkedCardID);
				// Cards in the team are neither reparented nor counted as found, but they still
				// count in the total shown below.
				if (!AttachedCards[i].InTeam)
				{
					if (cachedCardData != null && cachedCardData.Owned)
					{
						foundCount++;
						AttachedCards[i].transform.SetParent(FoundCardsLayoutGroup);
						AttachedCards[i].SimpleShow = false;
					}
					else
					{
						AttachedCards[i].transform.SetParent(LockedCardsLayoutGroup);
						lockedCount++;
					}
				}
			}
			if (CardStats != null)
			{
				// For example, 7 owned cards outside the team among 10 attached views shows
				// "7/10".
				CardStats.text = foundCount + "/" + AttachedCards.Count;
			}
			// The locked group is hidden when nothing is locked.
			LockedCardsLayoutGroup.gameObject.SetActive(lockedCount > 0);
		}

		private void InitializeCardsState()
		{
			// GetComponentsInChildren without includeInactive collects only active views.
			AttachedCards = GetComponentsInChildren<CardController>().ToList();
			var ownedCards = new List<Card>();
			var lockedCards = new List<Card>();
			var cardIDs = LeveledCardPresets.Instance.GetAllAvailableCardIDs();
            // Missing views are cloned from the first attached view under the same parent, so at
            // least one view must exist as a child.
            if (AttachedCards.Count < cardIDs.Count) // Automatic instantiation of missing card slots.
            {
                Debug.LogWarning("Not enough cards attached in album! Instantiating...");
                var copyTemplate = AttachedCards[0].gameObject;
                var layoutParent = copyTemplate.transform.parent;
                var numOfInstantiations = cardIDs.Count - AttachedCards.Count;
                for (int i = 0; i < numOfInstantiations; i++)
                {
                    var newCard = Instantiate(copyTemplate, layoutParent);
                    AttachedCards.Add(newCard.GetComponent<CardController>()); // New card added for album.
                }
            }
            else if (AttachedCards.Count > cardIDs.Count) // Automatic removing of redudant card slots.
            {
                Debug.LogWarning("Too many cards attached in album! Disabling...");
                // Works from the end so removal does not shift the indices still to visit: 12
                // views and 10 IDs disable and remove indices 11 and 10.
                for (int i = AttachedCards.Count - 1; i >= cardIDs.Count; i--)
                {
                    var excessiveCard = AttachedCards[i];
                    excessiveCard.gameObject.SetActive(false);
                    AttachedCards.Remove(excessiveCard);
                }
            }
			// IDs without a cached card are skipped, so some views may not be linked in this pass.
			foreach (var item in cardIDs)
			{
				var cachedCard = Card.GetCachedCard(item);
				if (cachedCard != null)
				{
					var cachedCardData = cachedCard.Data;
					if (cachedCardData.Owned)
					{
						ownedCards.Add(cachedCard);
					}
					else
					{
						lockedCards.Add(cachedCard);
					}
				}
			}
			// The later sort is a stable one, so the earlier sort is kept as its tie-break.
			ownedCards.Sort((Card a, Card b) => b.Definition.AvailableFromArena.CompareTo(a.Definition.AvailableFromArena));
			// Owned cards end up in descending RarityTag order, descending arena within each
			// RarityTag.
			ownedCards = ownedCards.OrderByDescending(c => c.Definition.RarityTag).ToList();
			lockedCards.Sort((Card a, Card b) => b.Definition.RarityTag.CompareTo(a.Definition.RarityTag));
			// Locked cards end up in ascending arena order, descending RarityTag within each
			// arena.
			lockedCards = lockedCards.OrderBy(c => c.Definition.AvailableFromArena).ToList();
			// Owned cards fill the first views and locked cards follow at an offset of the owned
			// count: with 4 owned, the first locked card goes to view 4.
			for (var j = 0; j < ownedCards.Count; j++)
			{
				AttachedCards[j].SimpleShow = false;
				
				AttachedCards[j].LinkCard(ownedCards[j].CardID);
				
				
				AttachedCards[j].transform.SetParent(FoundCardsLayoutGroup);
			}
			for (var k = 0; k < lockedCards.Count; k++)
			{
				AttachedCards[k + ownedCards.Count].LinkCard(lockedCards[k].CardID);
				AttachedCards[k + ownedCards.Count].transform.SetParent(LockedCardsLayoutGroup);
			}
            if (CardStats != null)
            {
                // The total is the view count after cloning or removal.
                CardStats.text = ownedCards.Count + "/" + AttachedCards.Count;
            }
			LockedCardsLayoutGroup.gameObject.SetActive(lockedCards.Count > 0);
		}

		
        /// <summary>
        /// Adds Level − 1 for each owned card, so owned cards at levels 1, 3 and 4 give 0 + 2 + 3 =
        /// 5. AttachedCards must already be set.
        /// </summary>
        public int GetNumOfUpgrades()
        {
            int total = 0;
            for (int i = 0; i < AttachedCards.Count; i++)
            {
                var data = CardData.GetCachedCardData(AttachedCards[i].LinkedCardID);
                if (data != null && data.Owned)
                {
                    total += (data.Level - 1);
                }
            }
            return total;
        }
	}
}
