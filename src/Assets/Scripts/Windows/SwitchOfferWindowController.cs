/*
 * Offers extra card switches for a currency price or a rewarded video, and hands the result back
 * through CloseWindow as a SwitchOfferInfo. PrepareToOpenWindow stores the info from the context,
 * reads the SwitchCardPrice, shows the buy count, and shows or hides the video option based on how
 * many video switches were already used. Buying returns BuyNumSwitch switches and spends the
 * price, a completed video returns VideoBuyNumSwitch switches, and closing returns zero. Button
 * and video-completion listeners exist only while the window is enabled.
 */
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Windows
{
    public class SwitchOfferWindowController : Extensions.PuppetBaseWindowController
    {
        public Button       VideoButton;
        public Button       BuyButton;
        public CurrencyDisplay BuyButtonDisplay;
        public Button       CloseButton;
        public GameObject   ClickHereHint;
        public TextMeshProUGUI CountText;
        public TextMeshProUGUI CountVideoText;

        public int MaxFreeSwitch = 3;

        /// <summary>
        /// Struct copy of the caller's data; changes reach the caller only through the value passed
        /// to CloseWindow.
        /// </summary>
        private SwitchOfferInfo _info;
        private bool            _freeRevive = true;
        
        /// <summary>
        /// Location ID passed to the ad call and checked in OnVideoCompleted, so completions of
        /// videos started elsewhere are ignored.
        /// </summary>
        private static string SwitchOfferVideoID = "switchOfferVideo";

        private int _priceMultiplier;

        private int _usedVideoRevive;

        private CurrencyAmount _currentPrice;

        private bool _reviveBought;

        protected internal override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                _info = (SwitchOfferInfo) context;

                _currentPrice = Currency.GetPrice(PriceNames.SwitchCardPrice);

                if (BuyButtonDisplay != null)
                {
                    BuyButtonDisplay.SetCurrency(_currentPrice);
                }
                
                if (CountText)
                {
                    CountText.text = Data.GlobalData.ApplicationDataLoaded.BuyNumSwitch.ToString() + "x";
                }
                
                // Example: with MaxUsedVideoSwitch 2 and UsedVideoSwitches 1 the video button and
                // hint are shown; at 2 both are hidden.
                if (_info.UsedVideoSwitches < Data.GlobalData.ApplicationDataLoaded.MaxUsedVideoSwitch)
                {
                    if (VideoButton)
                    {
                        VideoButton.gameObject.SetActive(true);
                    }

                    if (ClickHereHint != null)
                    {
                        ClickHereHint.SetActive(true);
                    }

                    if (CountVideoText)
                    {
                        CountVideoText.text = Data.GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch.ToString() + "x";
                    }
                }
                else
                {
                    if (ClickHereHint != null)
                    {
                        ClickHereHint.SetActive(false);
                    }
                    
                    if (VideoButton)
                    {
                        VideoButton.gameObject.SetActive(false);
                    }
                }
            }
           
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            
            FirebaseManager.LogNewScreen(
                WindowID.SwitchOfferWindow.ToString(), FirebaseManager.PuppetScreenClass.Gameplay);
        }

        private void OnEnable()
        {
            BuyButton.onClick.AddListener(OnBuyClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
            VideoButton.onClick.AddListener(OnVideoClicked);
            
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            // Makes the video button visible again; the next PrepareToOpenWindow with a context
            // decides once more whether it stays shown.
            VideoButton.gameObject.SetActive(true);
            BuyButton.onClick.RemoveListener(OnBuyClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
            VideoButton.onClick.RemoveListener(OnVideoClicked);

            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
        }
        
        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            // If the balance is below the price, the shop opens on the diamonds tab and the window
            // stays open with nothing spent.
            if (_currentPrice.Value > Currency.Instance.GetCurrency(_currentPrice.ID))
            {
              
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
                return;
            }
            
            // Example: with BuyNumSwitch 3 the caller gets BoughtSwitches = 3; the price is spent
            // after CloseWindow has handed the info back.
            _info.BoughtSwitches = Data.GlobalData.ApplicationDataLoaded.BuyNumSwitch;
            CloseWindow(_info);
            
            Currency.Instance.SpendCurrency(_currentPrice);
            FirebaseManager.LogVirtualCurrencySpend(
                FirebaseManager.CurrencySpendContext.SwapOffer, "swap_offer", _currentPrice.ID, _currentPrice.Value);
            
        }

        private void OnCloseClicked()
        {           
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Zero switches tells the caller the offer was declined.
            _info.BoughtSwitches = 0;
            CloseWindow( _info );
        }
        
        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // When no video is ready, the click only plays the sound.
            if(Singleton<MobileManager>.Instance.IsRewardedVideoReady)
            {
                _reviveBought = true;
                Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(SwitchOfferVideoID);
            }
        }
        
        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Only a completed video started from this window grants switches; a skipped video
            // leaves the window open.
            if (locationID == SwitchOfferVideoID && completed)
            {
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.SwapOffer);
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                // The count goes up before closing, so the returned info carries the new value
                // that PrepareToOpenWindow compares with MaxUsedVideoSwitch.
                _info.UsedVideoSwitches++;

                _info.BoughtSwitches = Data.GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch;
                CloseWindow(_info);
            }
        }

        /// <summary>
        /// UsedVideoSwitches comes in with the context; BoughtSwitches and the updated
        /// UsedVideoSwitches go back through CloseWindow.
        /// </summary>
        public struct SwitchOfferInfo
        {
            public int BoughtSwitches;
            public int UsedVideoSwitches;
        }
    }
}
