/*
 * Defines the contract IAPManager uses to route store events to handlers. Each call is made only
 * on listeners whose IsListeningToId returns true for the product's ID.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
    public abstract class APurchaseListener : MonoBehaviour
    {
        public abstract void OnPurchaseInitiated(string productID);
        public abstract PurchaseProcessingResult ProcessPurchase(Product product);
        public abstract void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        public abstract bool IsListeningToId(string id);
    }
}
