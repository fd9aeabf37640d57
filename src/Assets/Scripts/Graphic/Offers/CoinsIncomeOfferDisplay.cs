/*
 * Fills an offer window from a server special offer with the multiplier text, the duration in
 * days, a diamond price and a localized title. Each widget is skipped when it is unassigned, but
 * the title also needs TitleSelector to be set.
 */
using Assets.Scripts.Playfab;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    using Assets.Scripts.Core.Dough;
    using Assets.Scripts.Core.Dough.View;

    public class CoinsIncomeOfferDisplay : MonoBehaviour
    {
        public Localize WindowTitle;
        public I2TermSelector TitleSelector;

        public Text MultiplierVal;
        public Text DayDuration;

        public CurrencyDisplay Price;
        

        public void SetOffer(ServerSpecialOfferManager.ServerSpecialOffer offer)
        {
            if (MultiplierVal)
                MultiplierVal.text = "x" + offer.CoinMultiplier;
            if (DayDuration) 
                DayDuration.text = (offer.EffectDuration / 24).ToString(); 
            if (Price)
                Price.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));
            if (WindowTitle)
                WindowTitle.SetTerm(TitleSelector.Term);

        }
        
    }
}
