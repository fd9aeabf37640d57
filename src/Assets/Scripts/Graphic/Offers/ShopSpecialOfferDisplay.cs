/*
 * Shows a reward pack's coin and diamond amounts as "+N" texts. SetReward ignores a null pack,
 * stores the pack and walks its rewards, writing coins to CoinText and diamonds to DiamondsText.
 * Rewards in other currencies are skipped.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using I2.Loc;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    public class ShopSpecialOfferDisplay : MonoBehaviour
    {
        public TextMeshProUGUI CoinText;
        public TextMeshProUGUI DiamondsText;

        private RewardPack _activeOffer;

        public void SetReward(RewardPack actualOffer)
        {
            if (actualOffer == null) return;
            _activeOffer = actualOffer;

            // A second coin reward overwrites the first rather than adding to it, and a pack with
            // no diamond reward leaves the earlier diamond text in place.
            for (int i = 0; i < actualOffer.Rewards.Length; i++)
            {
                var reward = actualOffer.Rewards[i];
                if (reward.CurrencyAmount.ID == CurrencyID.Coins)
                {
                    if (CoinText != null)
                        CoinText.text = "+" +reward.CurrencyAmount.Value;
                }
                else if (reward.CurrencyAmount.ID == CurrencyID.Diamonds)
                {
                    if (DiamondsText != null)
                        DiamondsText.text = "+"+reward.CurrencyAmount.Value;
                }
            }
        }
    }
}
