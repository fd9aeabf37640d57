/*
 * Shows one reward of an offer pack as a currency amount through its CurrencyDisplay. When no
 * display is assigned, it shows nothing.
 */
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough.View;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    /// <summary>
    /// One reward of an offer pack.
    /// </summary>
    public class OfferItem : MonoBehaviour
    {
        public CurrencyDisplay CurrencyDisplay;

        public void InitializeItem(RewardPack.Reward reward)
        {
            if (CurrencyDisplay != null)
            {
                CurrencyDisplay.SetCurrency(reward.CurrencyAmount);
            }
        }
    }
}
