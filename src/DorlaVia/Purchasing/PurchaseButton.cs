/*
 * Button that starts the purchase of its display's product on click. Through the inherited state
 * refresh, it enables itself only when purchasing is possible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
    [RequireComponent(typeof(Button))]
    public class PurchaseButton : PurchaseDisplay
    {
        private Button _button;

        public bool UninteractiveWhenPurchasing = true;

        protected virtual void Awake()
        {
            _button = GetComponent<Button>();
        }

        protected override void OnEnable()
        {
            // The click listener is added before base.OnEnable, which subscribes to IAPManager and
            // refreshes state at once. Awake has already cached _button by then.
            _button.onClick.AddListener(OnClick);
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
            base.OnDisable();
        }

        private void OnClick()
        {
            IAPManager.Instance.InitiatePurchase(ProductID);
        }

        protected override void OnStateChange()
        {
            base.OnStateChange();
            if (_button != null)
            {
                if (IAPManager.Instance.Initialized)
                {
                    // With UninteractiveWhenPurchasing, any purchase or restore in progress, for
                    // any product, disables the button. Otherwise the button stays clickable, and
                    // IAPManager.InitiatePurchase rejects concurrent requests itself.
                    if (UninteractiveWhenPurchasing)
                        _button.interactable = IAPManager.Instance.Initialized && IAPManager.Instance.CurrentPurchaseID == null && IAPManager.Instance.RestoringTransactions == false;
                    else
                        _button.interactable = true;
                }
                else
                {
                    _button.interactable = false;
                }
            }
        }
    }
}
