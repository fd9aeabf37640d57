/*
 * Shows which currencies a purchase granted. PrepareToOpenWindow takes a list of CurrencyAmount as
 * context, hides the coin, diamond and shield rows, then turns on and fills the row for each
 * matching entry. Entries with any other currency ID are skipped, and the Close button simply
 * closes the window.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Windows.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Dough;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class BoughtCurrencyController : PuppetBaseWindowController
    {
        public GameObject DiamondGO;
        public GameObject CoinsGO;
        public GameObject ShieldGO;
        public TextMeshProUGUI Diamonds;
        public TextMeshProUGUI Coins;
        public TextMeshProUGUI Shield;
        public Button Close;

        /// <summary>
        /// Paired with OnDisable, so the close handler is registered once per enable.
        /// </summary>
        private void OnEnable()
        {
            if (Close != null)
            {
                Close.onClick.AddListener(OnClicked);
            }
        }        

        private void OnDisable()
        {
            if (Close != null)
            {
                Close.onClick.RemoveListener(OnClicked);
            }
        }
        
        protected internal override void PrepareToOpenWindow(object context)
        {
            // The context must be a List<CurrencyAmount>; another type makes the cast throw, and
            // null fails at the foreach.
            var rewards = (List<CurrencyAmount>)context;
            // All rows are hidden first, so rows filled on an earlier opening don't stay visible
            // when this list lacks them.
            CoinsGO.SetActive(false);
            DiamondGO.SetActive(false);
            ShieldGO.SetActive(false);
            foreach (var reward in rewards)
            {
                // Only the rows of the currencies in the list are on, and a repeated ID shows the
                // last value.
                if (reward.ID == CurrencyID.Coins)
                {
                    CoinsGO.SetActive(true);
                    Coins.text = reward.Value.ToString();
                }
                if (reward.ID == CurrencyID.Diamonds)
                {
                    DiamondGO.SetActive(true);
                    Diamonds.text = reward.Value.ToString();
                }
                if (reward.ID == CurrencyID.Shields)
                {
                    ShieldGO.SetActive(true);
                    Shield.text = reward.Value.ToString();
                }
            }
        }

        protected internal override void OnWindowOpened()
        {
            // Logs the screen view under the Menu screen class each time the window opens.
            Assets.Scripts.Utils.Firebase.FirebaseManager.LogNewScreen(Assets.ExternalAssets.DorlaVia.View.Window.WindowID.BoughtCurrencyWindow.ToString(), Assets.Scripts.Utils.Firebase.FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnClicked()
        {
            CloseWindow();
        }
    }
}
