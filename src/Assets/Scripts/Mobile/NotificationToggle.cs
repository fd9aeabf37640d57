using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    /// <summary>
    /// An on/off switch of a setting that the subclass keeps: it shows the setting's state and
    /// flips it on each tap.
    /// </summary>
    public abstract class NotificationToggle : MonoBehaviour
    {
        public Button Button;
        public GameObject OnState;
        public GameObject OffState;

        protected virtual void OnEnable()
        {
            Button.onClick.AddListener(OnClick);
            ShowState();
        }

        protected virtual void OnDisable()
        {
            Button.onClick.RemoveListener(OnClick);
        }

        protected abstract bool GetToggleState();

        protected abstract void SetToggleState(bool state);

        private void OnClick()
        {
            SetToggleState(!GetToggleState());
            ShowState();
        }

        private void ShowState()
        {
            bool state = GetToggleState();
            if (OnState != null)
            {
                OnState.SetActive(state);
            }
            if (OffState != null)
            {
                OffState.SetActive(!state);
            }
        }
    }
}
