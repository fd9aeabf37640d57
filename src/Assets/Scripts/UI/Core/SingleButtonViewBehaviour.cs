using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Core
{
    /// <summary>
    /// A view with one button; each tap calls OnClickEvent. Assigning OnClickEvent replaces its
    /// subscribers, += adds one.
    /// </summary>
    public class SingleButtonViewBehaviour : MonoBehaviour
    {
        public Button Button;

        public Action OnClickEvent { get; set; }

        private void OnEnable()
        {
            Button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDisable()
        {
            Button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            if (OnClickEvent != null)
            {
                OnClickEvent();
            }
        }
    }
}
