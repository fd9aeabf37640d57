/*
 * The currency is granted in PrepareToOpenWindow, before the player presses anything. The collect
 * button therefore only closes the window, and the coins stay given however the window closes. The
 * grant uses a one-element list holding a new CurrencyAmount with the same ID and value.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Windows.Extensions;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The free coins collected (WindowID.FreeOfferWindow, context the CurrencyAmount): they are
    /// given as the window opens.
    /// </summary>
    public class FreeOfferWindowController : PuppetBaseWindowController
    {
        public CurrencyDisplay Reward;
        public Button CollectButton;

        protected internal override void InitializeWindow()
        {
            CollectButton.onClick.AddListener(CloseWindow);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            var amount = (CurrencyAmount) context;
            Reward.SetCurrency(amount);
            Currency.Instance.AddCurrencies(new List<CurrencyAmount> { new CurrencyAmount(amount.ID, amount.Value) });
        }
    }
}
