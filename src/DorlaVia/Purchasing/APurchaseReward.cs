/*
 * Base asset for per-product reward logic, split by ValidatePurchase into two paths. The
 * unvalidated path uses OnPurchaseCompleteUnvalidated and OnPurchaseFailed. The validated path
 * uses OnPurchaseInitiated, OnPurchaseValidated and OnValidationFailed. Every hook does nothing by
 * default, so a subclass overrides only the path it uses.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
    /// <summary>
    /// Base class for handling rewards after purchase. Use OnPurchaseCompleteUnvalidated to handle the purchase if ValidatePurchase is off
    /// </summary>
    public abstract class APurchaseReward : ScriptableObject
    {
        /// <summary>
        /// Chooses between the validated and the unvalidated set of callbacks described on each
        /// method.
        /// </summary>
        public bool ValidatePurchase;

        /// <summary>
        /// This method fires before charging the user, if the purchase result will be validated
        /// </summary>
        /// <param name="productID"></param>
        public virtual void OnPurchaseInitiated(string productID)
        {
        }

        /// <summary>
        /// This method is called when the purchase process is completed, if ValidatePurchase is false
        /// </summary>
        /// <param name="product">The product to process</param>
        /// <returns>Return true if purchase was completed (and nothing went wrong)</returns>
        public virtual bool OnPurchaseCompleteUnvalidated(Product product)
        {
            // Returning false by default means a reward that does not override this reports the
            // purchase as not completed.
            return false;
        }

        /// <summary>
        /// This method is called when a purchase fails, while initiating it or completing, if ValidatePurchase is false
        /// </summary>
        /// <param name="product">The product which purchase failed</param>
        public virtual void OnPurchaseFailed(Product product)
        {
        }

        /// <summary>
        /// This method is called when the validation of a product succeeds, if ValidatePurchase is true
        /// </summary>
        /// <param name="product">The product which purchase was validated</param>
        /// <returns>Return true if purchase was properly completed (and nothing went wrong)</returns>
        public virtual bool OnPurchaseValidated(Product product)
        {
            // Same default as the unvalidated path: false unless a subclass confirms the reward
            // was granted.
            return false;
        }

        /// <summary>
        /// Method called when validation fails, if ValidatePurchase is true
        /// </summary>
        /// <param name="product">The product that was not validated</param>
        /// <param name="errorMessage">The error as reported by the store</param>
        public virtual void OnValidationFailed(Product product, string errorMessage)
        {
        }
    }
}
