/*
 * A purchase button that displays a currency bundle's reward and plays a one-shot animation after
 * a successful validation. Once IAPManager is initialized, each state change looks up the
 * product's bundle, which is cached after the first lookup that finds it. The bundle is turned
 * into a single Reward: either one currency with no items, or exactly one item, which must be
 * "Shield" and becomes a Shields amount.
 */
using DorlaVia.Purchasing;
using UnityEngine.Purchasing;
using Assets.Scripts.Utils;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using UnityEngine;
using DorlaVia.Utils;

namespace Assets.Scripts.Mobile.Purchasing
{
	public class CurrencyPurchaseButton : PurchaseButton
	{
		public OneShotAnimInstantiator AnimAfterPurchase;

		public CurrencyDisplay displayAmount;
		private CurrencyAmount _reward;
		public CurrencyAmount Reward
		{
			get { return _reward; }
			// The new value is also pushed to displayAmount, but only when one is assigned.
			set
			{
				_reward = value;
				if (displayAmount)
				{
					displayAmount.SetCurrency(value);
				}
			}
		}

		protected override void HandleValidationResult(Product product, bool successful, string failureReason)
		{
			base.HandleValidationResult(product, successful, failureReason);
			if (successful && AnimAfterPurchase != null)
				AnimAfterPurchase.CreateOneShotAnim();
		}

		BundleInfo _bundleInfo;
		protected override void OnStateChange()
		{
			base.OnStateChange();

			if (IAPManager.Instance.Initialized)
			{
				// A failed lookup is not cached, so it is retried on every state change until it
				// succeeds.
				if (_bundleInfo == null)
				{
					_bundleInfo = Assets.Scripts.Core.Dough.Currency.Instance.GetBundleInfo(ProductID);
				}

				if (_bundleInfo == null)
				{
					UnityEngine.Debug.LogWarningFormat("[CurrencyPurchaseButton] Bundle for product '{0}' not found", ProductID);
					return;
				}

				// Any other mix of currencies and items leaves Reward unchanged.
				if (_bundleInfo.ContentCurrencies.Count == 1 && _bundleInfo.ContentItems.Count == 0)
				{
					Reward = _bundleInfo.ContentCurrencies[0];
				}
				else if (_bundleInfo.ContentItems.Count == 1 && _bundleInfo.ContentCurrencies.Count == 0)
				{
					if (_bundleInfo.ContentItems.ContainsKey("Shield"))
					{
						Reward = CurrencyAmount.GetNew(CurrencyID.Shields, _bundleInfo.ContentItems["Shield"]);
					}
					else
					{
						UnityEngine.Debug.LogError("Bundle try set items for bought");
					}
				}
			}
		}
	}   
}
