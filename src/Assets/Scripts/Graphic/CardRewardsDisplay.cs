/*
 * Fills a reward panel from a match's results and signals when the player is done with it.
 * SetRewards clears the old state, builds one currency item per amount, shows the summed card
 * count and shows the chest button and no-slot notice. It then marks the panel as animating. Each
 * Update sets the chest button's interactable state and dispatches OnAnimationDoneSignal once, as
 * soon as no chest tap is awaited. A tap on the chest opens its icon and clears the wait.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// Shows a match's rewards: one item per currency, the number of cards and the chest. When the
    /// chest went into a slot, the player taps it to collect it; the animation is done then, or
    /// right after the rewards are shown when there is no chest to collect.
    /// </summary>
    public class CardRewardsDisplay : MonoBehaviour
    {
        public CurrencyDisplay CurrencyItemPrefab;
        public Transform ItemsParent;
        public TextMeshProUGUI CardsCountText;
        public Button ChestButton;
        public Image ChestImage;
        /// <summary>
        /// Shown when the chest could not be added because every slot is taken.
        /// </summary>
        public GameObject NoFreeSlotInfo;

        /// <summary>
        /// The signal is dispatched from Update at most once per SetRewards call.
        /// </summary>
        public Signal OnAnimationDoneSignal = new Signal();

        /// <summary>
        /// Whether the player may tap the chest.
        /// </summary>
        public bool ChestInteractable;

        /// <summary>
        /// These are the item clones this panel made; ClearRewards destroys them.
        /// </summary>
        private readonly List<CurrencyDisplay> _items = new List<CurrencyDisplay>();
        private bool _animating;
        private bool _waitingForChest;
        private Chest _chest;

        private void OnEnable()
        {
            if (ChestButton != null)
            {
                // The listener is added on enable and removed on disable, so re-enabling the panel
                // never stacks a second handler.
                ChestButton.onClick.AddListener(OnChestClicked);
            }
        }

        private void OnDisable()
        {
            if (ChestButton != null)
            {
                ChestButton.onClick.RemoveListener(OnChestClicked);
            }
        }

        public void ClearRewards()
        {
            foreach (var item in _items)
            {
                Destroy(item.gameObject);
            }
            _items.Clear();
            _animating = false;
            _waitingForChest = false;
            if (ChestButton != null)
            {
                ChestButton.gameObject.SetActive(false);
            }
            if (NoFreeSlotInfo != null)
            {
                NoFreeSlotInfo.SetActive(false);
            }
        }

        public void SetRewards(List<CurrencyAmount> currencies, List<CardAmount> cards, Chest chest, bool chestAdded)
        {
            // Clearing first keeps repeated calls from piling up items or keeping the previous
            // chest state.
            ClearRewards();
            if (CurrencyItemPrefab != null)
            {
                foreach (var currency in currencies)
                {
                    // Clones go under ItemsParent when it is set, otherwise under this object.
                    // They are switched on in case the prefab is inactive.
                    var item = Instantiate(CurrencyItemPrefab, ItemsParent != null ? ItemsParent : transform);
                    item.gameObject.SetActive(true);
                    item.SetCurrency(currency);
                    _items.Add(item);
                }
            }

            if (CardsCountText != null)
            {
                int count = 0;
                foreach (var card in cards)
                {
                    // Example: amounts of 2 and 3 show "5".
                    count += card.Amount;
                }
                CardsCountText.text = count.ToString();
            }

            if (ChestButton != null)
            {
                ChestButton.gameObject.SetActive(chest != null);
            }
            if (ChestImage != null && chest != null)
            {
                ChestImage.sprite = chest.ChestClosedIcon;
            }
            if (NoFreeSlotInfo != null)
            {
                // This is shown only when there is a chest that did not go into a slot.
                NoFreeSlotInfo.SetActive(chest != null && !chestAdded);
            }

            _chest = chest;
            // The panel waits for a tap only when the chest was added and a button exists to tap.
            // In every other case the next Update ends the animation right away.
            _waitingForChest = chest != null && chestAdded && ChestButton != null;
            _animating = true;
        }

        private void Update()
        {
            if (ChestButton != null)
            {
                // This runs every frame, so toggling ChestInteractable takes effect on the next
                // frame. Tapping is possible only while a tap is awaited.
                ChestButton.interactable = ChestInteractable && _waitingForChest;
            }

            if (_animating && !_waitingForChest)
            {
                // The flag is cleared before dispatch so that the signal fires once. While the
                // panel is disabled Update does not run, and the signal waits.
                _animating = false;
                OnAnimationDoneSignal.Dispatch();
            }
        }

        private void OnChestClicked()
        {
            // The opened icon is shown only for an awaited tap, and _chest is then set.
            if (ChestImage != null && _waitingForChest)
            {
                ChestImage.sprite = _chest.ChestOpenedIcon;
            }
            // Clearing the wait lets the next Update dispatch the done signal, even without a
            // ChestImage.
            _waitingForChest = false;
        }
    }
}
