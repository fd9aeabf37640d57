/*
 * Routes purchase events for configured products to per-product reward objects set in the
 * inspector. Each override first lets the base listener run, then finds the RewardForPurchase
 * whose ProductID.ID matches the product id and forwards the event to its Reward. Products with no
 * entry are ignored silently. IsListeningToId reports whether an entry exists. ValidateOnPlayfab
 * takes the reward's ValidatePurchase flag, so products without an entry count as not needing
 * validation. Validation results are split on the validated flag into OnPurchaseValidated or
 * OnValidationFailed.
 */
using DorlaVia.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing;


namespace Assets.Scripts.Mobile.Purchasing
{
    public class PlayfabPurchaseListener : APlayfabPurchaseListener
    {
        /// <summary>
        /// Lookups scan this array in order, so when two entries share a product ID only the first
        /// is used. A null array matches no product.
        /// </summary>
        public RewardForPurchase[] PurchaseDefinitions;

        public override void OnPurchaseInitiated(string productID)
        {
            base.OnPurchaseInitiated(productID);
            
            RewardForPurchase rewardAndID = GetPurchaseRewardForProduct(productID);
            if (rewardAndID != null)
            {
                rewardAndID.Reward.OnPurchaseInitiated(productID);
            }
        }
        
        protected override void OnPurchaseCompleteUnvalidated(Product product)
        {
            base.OnPurchaseCompleteUnvalidated(product);
            
            RewardForPurchase rewardAndID = GetPurchaseRewardForProduct(product.definition.id);
            if (rewardAndID != null)
            {
                rewardAndID.Reward.OnPurchaseCompleteUnvalidated(product);
            }
        }

        protected override void OnPurchaseValidationResult(Product product, bool validated, string errorMessage)
        {
            base.OnPurchaseValidationResult(product, validated, errorMessage);
            RewardForPurchase rewardAndID = GetPurchaseRewardForProduct(product.definition.id);
            if (rewardAndID != null)
            {
                // Exactly one of the reward's two callbacks fires per result, and the error
                // message reaches the reward only on failure.
                if (validated)
                {
                    rewardAndID.Reward.OnPurchaseValidated(product);
                }
                else
                { 
                    rewardAndID.Reward.OnValidationFailed(product, errorMessage);
                }
            }
        }
        

        public override void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            base.OnPurchaseFailed(product, reason);
            
            RewardForPurchase rewardAndID = GetPurchaseRewardForProduct(product.definition.id);
            if (rewardAndID != null)
            {
                rewardAndID.Reward.OnPurchaseFailed(product);
            }
        }


        public override bool IsListeningToId(string  id)
        {
            if (PurchaseDefinitions != null)
            {
                for (int i = 0; i < PurchaseDefinitions.Length; i++)
                {
                    ProductID productID = PurchaseDefinitions[i].ProductID;
                    if (productID.ID == id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override bool ValidateOnPlayfab(string productID)
        {
            RewardForPurchase rewardAndID = GetPurchaseRewardForProduct(productID);
            if (rewardAndID != null)
            {
                // Also returns false when the product has no entry, not just when the reward opts
                // out.
                return rewardAndID.Reward.ValidatePurchase;
            }

            return false;
        }

        private RewardForPurchase GetPurchaseRewardForProduct(string productID)
        {
            if (PurchaseDefinitions != null)
            {
                for (int i = 0; i < PurchaseDefinitions.Length; i++)
                {
                    // String == is ordinal and case-sensitive, so an ID that differs only in case
                    // finds no entry.
                    if (PurchaseDefinitions[i].ProductID.ID == productID)
                    {
                        return PurchaseDefinitions[i];
                    }
                }
            }
            return null;
        }
    }

    [System.Serializable]
    public class RewardForPurchase
    {
        public ProductID ProductID;
        
        public APurchaseReward Reward;
    }
}
