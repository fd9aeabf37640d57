/*
 * Shows store metadata for one product and relays IAPManager's results for that product. While
 * enabled, it subscribes to IAPManager's signals and refreshes the optional title, description and
 * price texts on every state change. It filters purchase and validation results by product ID,
 * then calls the virtual handlers followed by the inspector UnityEvents. Subclasses hook in by
 * overriding OnStateChange or the Handle methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;

namespace DorlaVia.Purchasing
{
    public class PurchaseDisplay : MonoBehaviour
    {
        [SerializeField]
        private ProductID _productID;

        /// <summary>
        /// Concrete serializable subclasses are needed so these generic UnityEvents can be shown
        /// and wired in the inspector.
        /// </summary>
        [System.Serializable]
        public class OnPurchaseResultEvent : UnityEvent<Product, bool, PurchaseFailureReason>
        {
        }

        public OnPurchaseResultEvent OnPurchaseResult;

        [System.Serializable]
        public class OnValidationResultEvent : UnityEvent<Product, bool, string>
        {
        }

        public OnValidationResultEvent OnValidationResult;

        [Tooltip("[Optional] Displays the localized title from the app store")]
        public Text TitleText;
        [Tooltip("[Optional] Displays the localized description from the app store")]
        public Text DescriptionText;
        [Tooltip("[Optional] Displays the localized price from the app store")]
        public Text PriceText;

        /// <summary>
        /// Reads and writes the ID through the serialized ProductID wrapper. A change refreshes the
        /// texts only when the object itself is active; a display enabled later refreshes in
        /// OnEnable.
        /// </summary>
        public string ProductID
        {
            get { return _productID.ID; }
            set
            {
                _productID.ID = value;
                if (gameObject.activeSelf)
                {
                    OnStateChange();
                }
            }
        }

        protected virtual void OnEnable()
        {
            // Subscribing and then refreshing at once means a display enabled after initialization
            // shows current data without waiting for the next signal.
            IAPManager.Instance.OnStateChange.AddListener(OnStateChange);
            IAPManager.Instance.OnPurchaseResult.AddListener(OnPurchaseResultCheck);
            IAPManager.Instance.OnValidationResult.AddListener(OnValidationResultCheck);
            OnStateChange();
        }

        protected virtual void OnDisable()
        {
            // Unsubscribing is skipped when IAPManager.Instance is null, so disabling at that
            // point does not dereference it.
            if (IAPManager.Instance != null)
            {
                IAPManager.Instance.OnStateChange.RemoveListener(OnStateChange);
                IAPManager.Instance.OnPurchaseResult.RemoveListener(OnPurchaseResultCheck);
                IAPManager.Instance.OnValidationResult.RemoveListener(OnValidationResultCheck);
            }
        }

        protected virtual void OnStateChange()
        {
            // If initialized with a known product, the texts are filled from the store's localized
            // metadata. If initialized but the product is unknown, the texts are left as they
            // were. If not initialized, the texts show N/A.
            if (IAPManager.Instance.Initialized)
            {
                Product product = IAPManager.Instance.GetProduct(_productID.ID);
                if (product != null)
                {
                    if (TitleText != null)
                        TitleText.text = product.metadata.localizedTitle;
                    if (DescriptionText != null)
                        DescriptionText.text = product.metadata.localizedDescription;
                    if (PriceText != null)
                        PriceText.text = product.metadata.localizedPriceString;
                }
            }
            else
            {
                if (TitleText != null)
                    TitleText.text = "N/A";
                if (DescriptionText != null)
                    DescriptionText.text = "N/A";
                if (PriceText != null)
                    PriceText.text = "N/A";
            }
        }

        protected virtual void HandlePurchaseResult(Product product, bool successful, PurchaseFailureReason failureReason)
        {
        }

        protected virtual void HandleValidationResult(Product product, bool successful, string failureReason)
        {
        }

        /// <summary>
        /// Results for other products are ignored. For a match, the subclass handler runs before
        /// the inspector event.
        /// </summary>
        void OnPurchaseResultCheck(Product product, bool successful, PurchaseFailureReason failureReason)
        {
            if (product.definition.id == _productID.ID)
            {
                HandlePurchaseResult(product, successful, failureReason);
                OnPurchaseResult.Invoke(product, successful, failureReason);
            }
        }

        void OnValidationResultCheck(Product product, bool successful, string failureReason)
        {
            if (product.definition.id == _productID.ID)
            {
                HandleValidationResult(product, successful, failureReason);
                OnValidationResult?.Invoke(product, successful, failureReason);
            }
        }
    }
}
