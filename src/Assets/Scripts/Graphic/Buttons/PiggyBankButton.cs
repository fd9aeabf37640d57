using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Objects;
using DorlaVia.Purchasing;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    /// <summary>
    /// The piggy bank shown in a window: its balance, and a tap that buys the current tier's
    /// product. A completed purchase is handed to the PiggyBankManager to be claimed.
    /// </summary>
    public class PiggyBankButton : MonoBehaviour
    {
        public Button Button;
        public TextMeshProUGUI BalanceText;

        /// <summary>
        /// The window the button was put in.
        /// </summary>
        public WindowDetail ParentWindow { get; set; }

        private void OnEnable()
        {
            Button.onClick.AddListener(OnClick);
            IAPManager.Instance.OnPurchaseResult.AddListener(OnPurchaseResult);
            PiggyBankManager.Instance.SignalOnPiggyBankBalanceChanged.AddListener(OnBalanceChanged);
            PiggyBankManager.Instance.SignalOnPiggyBankFull.AddListener(OnFullChanged);
            OnBalanceChanged(PiggyBankManager.Instance.Balance, 0);
        }

        private void OnDisable()
        {
            Button.onClick.RemoveListener(OnClick);
            if (IAPManager.Instance != null)
            {
                IAPManager.Instance.OnPurchaseResult.RemoveListener(OnPurchaseResult);
            }
            if (PiggyBankManager.Instance != null)
            {
                PiggyBankManager.Instance.SignalOnPiggyBankBalanceChanged.RemoveListener(OnBalanceChanged);
                PiggyBankManager.Instance.SignalOnPiggyBankFull.RemoveListener(OnFullChanged);
            }
        }

        private void OnClick()
        {
            var tier = PiggyBankManager.Instance.CurrentTierDefinition;
            if (tier != null)
            {
                IAPManager.Instance.InitiatePurchase(tier.ProductID);
            }
        }

        private void OnPurchaseResult(Product product, bool successful, PurchaseFailureReason reason)
        {
            var tier = PiggyBankManager.Instance.CurrentTierDefinition;
            if (successful && tier != null && product.definition.id == tier.ProductID)
            {
                PiggyBankManager.Instance.OnPurchaseComplete(product);
            }
        }

        /// <summary>
        /// A claim resets the balance and sends only the full signal: the balance is shown again.
        /// </summary>
        private void OnFullChanged(bool full)
        {
            OnBalanceChanged(PiggyBankManager.Instance.Balance, 0);
        }

        private void OnBalanceChanged(int balance, int oldBalance)
        {
            BalanceText.text = balance + "/" + PiggyBankManager.Instance.Capacity;
        }
    }
}
