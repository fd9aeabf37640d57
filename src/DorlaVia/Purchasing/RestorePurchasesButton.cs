/*
 * Button that asks IAPManager to restore transactions. It stays interactable only while purchasing
 * is initialized, no purchase is in flight and no restore is running.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
    public class RestorePurchasesButton : MonoBehaviour
    {
        private Button _button;

        protected virtual void Awake()
        {
            _button = GetComponent<Button>();
        }

        protected virtual void OnEnable()
        {
            IAPManager.Instance.OnStateChange.AddListener(OnStateChange);
            _button.onClick.AddListener(OnClick);
            OnStateChange();
        }

        protected virtual void OnDisable()
        {
            // The null checks keep disabling from throwing when IAPManager.Instance or the Button
            // is missing.
            if (IAPManager.Instance != null)
            {
                IAPManager.Instance.OnStateChange.RemoveListener(OnStateChange);
            }

            if (_button != null)
            {
                _button.onClick.RemoveListener(OnClick);
            }
        }

        private void OnClick()
        {
            // Only forwards the click; the guards and the platform check live in
            // IAPManager.RestoreTransactions.
            IAPManager.Instance.RestoreTransactions();
        }

        private void OnStateChange()
        {
            _button.interactable = IAPManager.Instance.Initialized && IAPManager.Instance.CurrentPurchaseID == null && IAPManager.Instance.RestoringTransactions == false;
        }
    }
}
