/*
 * Fills one match-history row from the values passed to Initialize. It shows both names, the crown
 * count colored by result, a flag or country-code text for each side, and a victory or defeat
 * badge. It also stores the opponent's id, name and country plus the entry id, and prices the
 * revenge button from the current campaign match. A row click opens the opponent loadout window
 * with the stored values. A revenge click spends the price, requests the opponent's team, marks
 * the entry as revenged and starts a match from the main screen. Initialize must run before either
 * click, because both handlers read the fields it sets.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Playfab;
using UnityEngine.UI;
using Assets.Scripts.UI;
using Assets.ExternalAssets.DorlaVia.View.Window;

using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;


using DorlaVia.Utils;
namespace Assets.Scripts.Windows.Historyboard
{
    public class HistoryboardEntryDisplay : MonoBehaviour
    {
        public Image PositionBg;
        public TextMeshProUGUI FirstNameText;
        public TextMeshProUGUI SecondNameText;

        public Image Background;
        public Button ClickButton;
        public Button RevengeButton;
      
        public ValueDisplay Victory;
        public ValueDisplay Defeat;

        public TextMeshProUGUI CrownsNumber;
        public TextMeshProUGUI RevengeNumber;
       
        public Image FirstFlag;
        public TextMeshProUGUI FirstFlagText;
        public Image SecondFlag;
        public TextMeshProUGUI SecondFlagText;
        private CurrencyAmount revcoins;
        private string _opponentName;
        private string _playfabID;
        private int _id;
        private string _country;
        private const int RevengeMULT = 1;

        /// <summary>
        /// A crown count above zero is a win, and zero or less is a loss. When initiator is true
        /// the local player takes the first slot and the opponent the second; when it is false the
        /// sides swap. A true revenge flag hides the revenge button on a loss.
        /// </summary>
        public void Initialize(string firstname,string secondname,string score, int crowns, string opponentID, string opponentname, bool revenge, int id,string country, bool initiator, Sprite positionBg = null, int UpdatePosition = 0)
        {
            bool won = false;
            if (crowns >0)
            {
                won = true;
            }
            FirstNameText.text = firstname.ToString();
            SecondNameText.text = secondname.ToString();
    
            CrownsNumber.text = crowns.ToString();
            CrownsNumber.color = (won == true) ? Color.green : Color.red;
            _playfabID = opponentID;
            _opponentName = opponentname.ToString();
            _id = id;
            _country = country;
            // Flags load from Resources by country code, so a country of "DE" loads
            // "Flags/Flag_DE". If no sprite is found, the code itself is written into that side's
            // flag text instead.
            Sprite countrypic = Resources.Load<Sprite>("Flags/Flag_" + country);
            Sprite playerFlag = Resources.Load<Sprite>("Flags/Flag_" + MultiplayerData.PlayerCountry);
            
            if (countrypic != null)
            {
                if (initiator)
                    SecondFlag.sprite = countrypic;
                else
                    FirstFlag.sprite = countrypic;
            }
            else
            {
                if (initiator)
                    SecondFlagText.text = country;
                else
                    FirstFlagText.text = country;
            }
            if (playerFlag != null)
            {
                if (initiator)
                    FirstFlag.sprite = playerFlag;
                else
                    SecondFlag.sprite = playerFlag;
            }
            else
            {
                if (initiator)
                    FirstFlagText.text = MultiplayerData.PlayerCountry;
                else
                    SecondFlagText.text = MultiplayerData.PlayerCountry;
            }
            // The code only switches on the matching badge and never switches off the other one.
            // The revenge button shows only for a loss that has not yet been revenged.
            if (won == true)
            {
                Victory.gameObject.SetActive(true);
                RevengeButton.gameObject.SetActive(false);
            }

            else
            {
                Defeat.gameObject.SetActive(true);
                if (revenge)
                {
                    RevengeButton.gameObject.SetActive(false);
                }
                else 
                {
                    RevengeButton.gameObject.SetActive(true);
                }

            }

            string nextMatchID,nextSeasonMatchID;
            SoccerCampaignsManager.Instance.GetCurrentMatch(out nextMatchID,out nextSeasonMatchID);
        
             // The revenge price in coins equals the index SeasonIDs.getIndex returns for the
             // current match id. For example, an index of 3 makes revenge cost 3 coins, and that
             // figure is the one shown on the button.
             revcoins= new CurrencyAmount(CurrencyID.Coins, SeasonIDs.getIndex(nextMatchID));
          
            RevengeNumber.text = revcoins.Value.ToString();

        }

        /// <summary>
        /// Listeners are added here and removed in OnDisable, so a row that is enabled again does
        /// not collect duplicate handlers.
        /// </summary>
        private void OnEnable()
        {
            if (ClickButton != null)
                ClickButton.onClick.AddListener(OnClicked);
            if (RevengeButton != null)
                RevengeButton.onClick.AddListener(OnRevClicked);
        }

        private void OnDisable()
        {
            if (ClickButton != null)
                ClickButton.onClick.RemoveListener(OnClicked);
            if (RevengeButton != null)
                RevengeButton.onClick.RemoveListener(OnRevClicked);
        }

        private void OnClicked()
        {
            WindowManager windowManager = Singleton<WindowManager>.Instance;
            Dictionary<string, string> contextDic = new Dictionary<string, string>();
            contextDic.Add("ID", _playfabID);
            contextDic.Add("Name", _opponentName);
            contextDic.Add("Country", _country);
            windowManager.OpenWindow(WindowID.OpponentLoadoutWindow, null, contextDic, null, null);
        }

        private void OnRevClicked()
        {
            // Without enough coins the coin tab of the shop opens and the revenge is not started.
            if (Currency.Instance.Coins < revcoins.Value)
            {
                WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
                return;
            }
            // Coins are deducted locally first. The opponent team is then requested, and the entry
            // is marked as revenged by its id.
            Currency.Instance.SpendCurrencyLocal(revcoins);
            Singleton<PlayfabManager>.Instance.GetOpponentTeam(_playfabID);
            Singleton<PlayfabManager>.Instance.updateRevenge(_id, _playfabID);
                
            // Send Analytics Events
            FirebaseManager.LogRevengeClick(revcoins.Value);
            FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopVC, "revenge", revcoins.ID, revcoins.Value);
            // The flow closes every window, moves to the main screen if it is not already current,
            // and starts a match through its controller. If the active controller is not a
            // MainScreenController, only an error is logged.
            WindowMgr.CloseAllWindows();
            if (ScreenMgr.CurrentScreenID != ScreenIDs.MAIN_SCREEN.ToString())
                ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            if (ScreenMgr.ActiveSceneController is MainScreenController)
            {
                MainScreenController mainScreenController = ScreenMgr.ActiveSceneController as MainScreenController;
                mainScreenController.OnStartMatchClicked();
            }
            else
            {
                Debug.LogError("MainScreenController not found!");
            }
        }

    }
}
