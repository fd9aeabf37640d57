using strange.extensions.signal.impl;

namespace Assets.Scripts.Mobile
{
    /// <summary>
    /// The purchase of the coin multiplier: its signal tells that one was bought.
    /// </summary>
    public class CoinMultiplierPurchaser
    {
        private static Signal _coinMultiplierBought;

        public static Signal CoinMultiplierBought
        {
            get
            {
                if (_coinMultiplierBought == null)
                {
                    _coinMultiplierBought = new Signal();
                }

                return _coinMultiplierBought;
            }
        }
    }
}
