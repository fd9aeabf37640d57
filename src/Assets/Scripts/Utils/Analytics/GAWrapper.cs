using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Utils.Analytics
{
    /// <summary>
    /// The game's GameAnalytics events. Each event is written to the log.
    /// </summary>
    public class GAWrapper : Singleton<GAWrapper>
    {
        public void Init()
        {
            Debug.Log("GameAnalytics: initialized");
        }

        public void LogSpecialOfferShow(string offerID)
        {
            Debug.Log("GameAnalytics: special_offer_show " + offerID);
        }

        public void LogRealMoneyPurchase(string productID)
        {
            Debug.Log("GameAnalytics: real_money_purchase " + productID);
        }

        public void LogShopScreenShow(string tab, string source)
        {
            Debug.Log("GameAnalytics: shop_show " + tab + ", " + source);
        }
    }
}
