using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// A button that switches between on and off with each tap and shows the matching object.
    /// Every change of Toggled, by a tap or from code, is dispatched on OnToggleChangedSignal.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ToggleButton : MonoBehaviour
    {
        public GameObject OnObject;
        public GameObject OffObject;

        private Button _button;
        private bool _toggled;
        private readonly Signal<ToggleButton> _onToggleChangedSignal = new Signal<ToggleButton>();

        public Button Button
        {
            get { return _button; }
        }

        public Signal<ToggleButton> OnToggleChangedSignal
        {
            get { return _onToggleChangedSignal; }
        }

        /// <summary>
        /// Setting the value it already has changes nothing and dispatches nothing.
        /// </summary>
        public bool Toggled
        {
            get { return _toggled; }
            set
            {
                if (_toggled == value)
                {
                    return;
                }
                _toggled = value;
                UpdateView();
                _onToggleChangedSignal.Dispatch(this);
            }
        }

        private void Awake()
        {
            _button = GetComponent<Button>();
            UpdateView();
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            Toggled = !Toggled;
        }

        private void UpdateView()
        {
            if (OnObject != null) OnObject.SetActive(_toggled);
            if (OffObject != null) OffObject.SetActive(!_toggled);
        }
    }
}
