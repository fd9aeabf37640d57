using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Mobile
{
    [RequireComponent(typeof(Button))]
    public class RateAppButton : MonoBehaviour
    {

        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        /// <summary>
        /// Subscribing in OnEnable and removing in OnDisable keeps exactly one listener, however
        /// often the object is toggled.
        /// </summary>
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
            // The market scheme with the app identifier opens this app's own store page.
            Application.OpenURL("market://details?id=" + Application.identifier);
        }

    }
}
