/*
 * Base component for one card tile that stores the shown card's ID and reports clicks through a
 * signal. DisplayCard stores the ID first and then redraws. Because both SetCardID and
 * UpdateGraphic are virtual, subclasses can add their own state and drawing. The click listener is
 * attached only while the component is enabled.
 */
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using I2.Loc;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardDisplay : MonoBehaviour
    {
        public PlayerAvatarController AvatarController;
        public Localize NameLocalize;
        public TextMeshProUGUI QualityText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI MaxShieldsText;
        public Button Button;

        protected CardID CurrentCardID { get; set; }

        /// <summary>
        /// Starts at -1. Setting ForceValueOverride stores the new value and then calls
        /// UpdateQualityValue.
        /// </summary>
        private int _forceValueOverride = -1;
        private readonly Signal<CardDisplay> _signalOnCardClick = new Signal<CardDisplay>();

        public int ForceValueOverride
        {
            get { return _forceValueOverride; }
            set
            {
                _forceValueOverride = value;
                UpdateQualityValue();
            }
        }

        /// <summary>
        /// Toggles Button.enabled rather than Button.interactable, so it has no effect on the
        /// interactable flag that LabCardDisplay changes. It reads false when no Button is
        /// assigned.
        /// </summary>
        public bool Interactable
        {
            get { return Button != null && Button.enabled; }
            set
            {
                if (Button != null)
                    Button.enabled = value;
            }
        }

        public Signal<CardDisplay> SignalOnCardClick
        {
            get { return _signalOnCardClick; }
        }

        /// <summary>
        /// Adding the listener here and removing it in OnDisable keeps exactly one listener per
        /// enable. Without the removal, each re-enable would add another one, and a single click
        /// would dispatch several times.
        /// </summary>
        private void OnEnable()
        {
            if (Button != null)
                Button.onClick.AddListener(OnCardClicked);
        }

        private void OnDisable()
        {
            if (Button != null)
                Button.onClick.RemoveListener(OnCardClicked);
        }

        /// <summary>
        /// The ID is set before UpdateGraphic runs, so an override can read CurrentCardID.
        /// </summary>
        public void DisplayCard(CardID cardID)
        {
            SetCardID(cardID);
            UpdateGraphic();
        }

        protected virtual void SetCardID(CardID cardID)
        {
            CurrentCardID = cardID;
        }

        private void UpdateQualityValue()
        {
        }

        protected virtual void UpdateGraphic()
        {
        }

        /// <summary>
        /// Sends this instance to subscribers so they can tell which tile was clicked.
        /// </summary>
        private void OnCardClicked()
        {
            _signalOnCardClick.Dispatch(this);
        }
    }
}
