/*
 * Forwards clicks from the Button on the same object to a delegate assigned through OnClickEvent,
 * on top of the ToggleImage behaviour.
 */
using System;
using Assets.Scripts.Core.Graphic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class ShopTabButton : ToggleImage
    {
        private Button           _button;

        private event Action ClickEvent;

        public Action OnClickEvent
        {
            get { return ClickEvent; }
            // Assigning replaces every earlier subscriber rather than adding one.
            set => ClickEvent = value;
        }

        public void DispatchClickEvent()
        {
            ClickEvent?.Invoke();
        }
        
        public Button Button => _button;

        protected override void Awake()
        {
            base.Awake();
            // Unity runs Awake before OnEnable, so the listener registration below already sees
            // the button.
            _button = GetComponent<Button>();
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(DispatchClickEvent);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                // Removing the listener here keeps repeated enable cycles from registering the
                // handler twice.
                _button.onClick.RemoveListener(DispatchClickEvent);
            }
        }
    }
}
