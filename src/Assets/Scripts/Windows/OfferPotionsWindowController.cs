using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Offers the match potions for gems, each once a match. A purchase closes the window with the
    /// PotionsInfo it was opened with, where the potion is marked bought and listed to be used.
    /// </summary>
    public class OfferPotionsWindowController : Extensions.PuppetBaseWindowController
    {
        public Potion[] Potions;
        public Button[] BuyButtons;
        public Button CloseButton;

        private PotionsInfo _info;

        protected internal override void PrepareToOpenWindow(object context)
        {
            _info = context as PotionsInfo ?? new PotionsInfo();
            if (_info.Bought == null)
            {
                _info.Bought = new bool[Potions.Length];
            }
            _info.BoughtPotions = new List<Potion>();

            for (int i = 0; i < BuyButtons.Length; i++)
            {
                BuyButtons[i].interactable = !_info.Bought[i];
            }
        }

        private void OnEnable()
        {
            for (int i = 0; i < BuyButtons.Length; i++)
            {
                int index = i;
                BuyButtons[i].onClick.AddListener(() => OnBuyClicked(index));
            }
            CloseButton.onClick.AddListener(OnCloseClicked);
        }

        private void OnDisable()
        {
            for (int i = 0; i < BuyButtons.Length; i++)
            {
                BuyButtons[i].onClick.RemoveAllListeners();
            }
            CloseButton.onClick.RemoveListener(OnCloseClicked);
        }

        /// <summary>
        /// Without enough currency the diamonds shop opens and this window stays open.
        /// </summary>
        private void OnBuyClicked(int index)
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var price = Potions[index].Price;
            if (price.Value > Currency.Instance.GetCurrency(price.ID))
            {
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
                return;
            }

            Currency.Instance.SpendCurrency(price);
            _info.Bought[index] = true;
            _info.BoughtPotions.Add(Potions[index]);
            CloseWindow(_info);
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow(_info);
        }

        /// <summary>
        /// Each of the player's cards on the field is healed by Heal and gets Value added to Stat.
        /// </summary>
        public static void UsePotion(Potion potion, MatchManager matchManager)
        {
            foreach (var card in matchManager.player1.GetAllAffected(null))
            {
                if (potion.Heal > 0)
                {
                    card.TakeHeal(potion.Heal);
                }
                if (potion.Value != 0)
                {
                    card.AddStats(potion.Stat, potion.Value);
                }
            }
        }

        /// <summary>
        /// Bought holds a flag per potion of the window; BoughtPotions the potions bought at the
        /// last opening, still to be used.
        /// </summary>
        public class PotionsInfo
        {
            public bool[] Bought;
            public List<Potion> BoughtPotions;
        }

        [Serializable]
        public class Potion
        {
            public int Heal;
            public StatsType Stat;
            public int Value;
            public CurrencyAmount Price;
        }
    }
}
