/*
 * Purchase reward asset that grants a bundle's Energy locally. The grant happens either on
 * unvalidated completion or on validation, as chosen by ApplyRewardTime. Starting a purchase stops
 * PlayfabManager's next resync on unpause. After validation, BuyInstantChests is always called,
 * whichever timing is chosen.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using DorlaVia.Purchasing;
using Assets.Scripts.Playfab;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Utils.Analytics;
using DorlaVia.Utils;

namespace Assets.Scripts.Mobile.Purchasing
{
    [CreateAssetMenu(fileName = "AutoInstantChestReward", menuName = "DorlaVia/Mobile/Purchasing/AutoInstantChestReward")]
    public class PlayfabAutoInstantChestReward : APurchaseReward
    {
        public RewardingMethod ApplyRewardTime;

        public override void OnPurchaseInitiated(string productID)
        {
            base.OnPurchaseInitiated(productID);
            PlayfabManager.Instance.PreventNextResyncOnUnpause();
        }

        public override bool OnPurchaseCompleteUnvalidated(Product product)
        {
            // Only in OnUnvalidated mode is the reward applied here, returning true. In any other
            // mode this returns false.
            if (ApplyRewardTime == RewardingMethod.OnUnvalidated)
            {
                return ApplyReward(product);
            }
            return false;
        }

        public override bool OnPurchaseValidated(Product product)
        {
            if (ApplyRewardTime == RewardingMethod.OnValidated)
            {
                ApplyReward(product);
            }
            PlayfabManager.Instance.BuyInstantChests(product.definition.id);
            // Returns false even when the reward was just applied in OnValidated mode.
            return false;
        }

        public bool ApplyReward(Product product)
        {
            GAWrapper.Instance.LogRealMoneyPurchase(product.definition.id);

            GrantBundleContentsLocal(product.definition.id);
            SoundManager.PlaySFX(Assets.Scripts.Data.SoundModel.Instance.Coins);
            // The resync runs right after the local grant and sound.
            PlayfabManager.Instance.ResyncData();
            return true;
        }

        void GrantBundleContentsLocal(string bundleID)
        {
            BundleInfo bundleInfo = Assets.Scripts.Core.Dough.Currency.Instance.GetBundleInfo(bundleID);
            // Only the Energy entry is granted; other currencies and items in the bundle are
            // ignored. If no Energy entry is found, nothing is added.
            CurrencyAmount reward = bundleInfo.ContentCurrencies.Find(c => c.ID == CurrencyID.Energy);
            if (reward != null)
            {
                Assets.Scripts.Core.Dough.Currency.Instance.AddCurrencyLocal(reward);
            }
        }
    }
}
