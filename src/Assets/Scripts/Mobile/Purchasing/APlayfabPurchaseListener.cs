/*
 * Handles completed store purchases in a fixed order. ProcessPurchase first runs the
 * OnPurchaseCompleteUnvalidated hook, then asks the subclass through ValidateOnPlayfab whether the
 * product needs server validation. If it does, the product goes to PlayfabManager with
 * OnValidatonResult as the callback, and the purchase is returned as Pending. Otherwise it is
 * returned as Complete at once. The callback logs the outcome, reports it to IAPManager, and only
 * then runs the OnPurchaseValidationResult hook.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using DorlaVia.Purchasing;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;

namespace Assets.Scripts.Mobile.Purchasing
{
    //Wrapper class for APurchaseListener that adds Playfab receipt validation
    public abstract class APlayfabPurchaseListener : APurchaseListener
    {
        /// <summary>
        /// Sealed so that every purchase keeps this sequence. The unvalidated hook runs for every
        /// product, including those that will later be validated.
        /// </summary>
        public override sealed PurchaseProcessingResult ProcessPurchase(Product product)
        {
            //Call custom product completion event first, before any PlayFab validation
            OnPurchaseCompleteUnvalidated(product);

            //If the products needs to be validated on Playfab, do PlayFab validation
            if(ValidateOnPlayfab(product.definition.id))
            {
                ValidateStorePurchase(product);
                // Pending leaves the transaction unconfirmed here. What happens next is left to
                // the validation callback path.
                return PurchaseProcessingResult.Pending;
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("[APlayfabPurchaseListener] Product '{0}' will ot be validated on Playfab - option is turned off",
                    product.definition.id);
                return PurchaseProcessingResult.Complete;
            }
        }

        protected abstract bool ValidateOnPlayfab(string productID);

        protected virtual void OnPurchaseCompleteUnvalidated(Product product)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' purchased, not yet validated on Playfab",
                product.definition.id);
        }

        protected virtual void ValidateStorePurchase(Product product)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' Validating on PlayFab...",
                product.definition.id);
            // OnValidatonResult is passed as the completion callback, so the rest of the flow
            // resumes there.
            PlayfabManager.Instance.ValidateStorePurchase(product, OnValidatonResult);
        }

        public override void OnPurchaseInitiated(string productID)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' - OnPurchaseInitiated",
                productID);
        }

        public override void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' - purchase failed! Reason: {1}",
                product.definition.id, reason.ToString());
        }

        /// <summary>
        /// Empty by default. Overrides run after IAPManager has already received the result, for
        /// both success and failure.
        /// </summary>
        virtual protected void OnPurchaseValidationResult(Product product, bool validated, string errorMessage) { }

        void OnValidatonResult(Product product, bool validated, string errorMessage)
        {
            if (validated)
            {
                UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' VALIDATED - Confirming purchase",
                    product.definition.id);
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("[APlayfabPurchaseListener] Product '{0}' NOT VALIDATED! ErrorMsg: {1}",
                    product.definition.id,
                    errorMessage);
            }
            // Both outcomes are reported, each with its error message.
            IAPManager.Instance.ReportValidationResult(product, validated, errorMessage);

            OnPurchaseValidationResult(product, validated, errorMessage);
        }
    }
}
