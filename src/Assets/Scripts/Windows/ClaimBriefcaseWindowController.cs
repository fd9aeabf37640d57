using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Extensions;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// An opened chest (WindowID.ClaimBriefcaseWindow): its contents, given to the player by Claim.
    /// The context is a ClaimChestParams, or the number of a slot whose chest the server described
    /// (ChestManager's slot reward).
    /// </summary>
    public class ClaimBriefcaseWindowController : PuppetBaseWindowController
    {
        public Image ChestImage;
        public BriefcaseContentsDisplay Contents;
        public Button ClaimButton;

        private ClaimChestParams _params;
        private int _slotIndex;

        protected internal override void InitializeWindow()
        {
            ClaimButton.onClick.AddListener(OnClaimClicked);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            _slotIndex = context is int ? (int) context : 0;
            _params = context as ClaimChestParams ?? FromSlot(_slotIndex);
            Chest chest = SoccerCurrency.SoccerInstance.GetChest(_params.ChestID, _params.SecondaryID);
            if (chest != null)
            {
                ChestImage.sprite = chest.ChestOpenedIcon;
            }

            var amounts = new ConditionalRewardLevel3 { Currencies = _params.Currencies, Cards = _params.Cards }.CountRewards();
            Contents.SetCoins(amounts.Coins.Min);
            Contents.SetCommon(amounts.CommonCards.Min);
            Contents.SetRare(amounts.RareCards.Min);
            Contents.SetEpic(amounts.EpicCards.Min);
        }

        private static ClaimChestParams FromSlot(int slotIndex)
        {
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(slotIndex);
            ChestSlotReward reward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID("Slot" + slotIndex));
            var currencies = new List<CurrencyAmount>();
            var cards = new List<CardAmount>();
            if (reward != null)
            {
                foreach (ChestSlotReward.ServerSlotReward currency in reward.Currs)
                {
                    currencies.Add(new CurrencyAmount(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[currency.ID]), currency.Amount));
                }

                foreach (ChestSlotReward.ServerSlotReward card in reward.Cards)
                {
                    CardAmount.AddCardAmount(ref cards, new CardAmount(CardIDUtils.ToEnum(card.ID), card.Amount));
                }
            }

            return new ClaimChestParams(truhla.ChestID, truhla.ChestSecondaryID, currencies, cards, reward != null ? reward.Gift : 0);
        }

        private void OnClaimClicked()
        {
            Currency.Instance.AddCurrencies(_params.Currencies);
            if (_params.Cards.Count > 0)
            {
                CardUtils.UnlockAndAddCards(_params.Cards, true);
            }

            // A slot's chest still held (its time ended by a video) is opened on the server, whose
            // answer empties the slot here, as the slot's own Claim does.
            if (_slotIndex > 0 && GlobalData.TruhlyData.GetTruhla(_slotIndex).ChestID != ChestID.Undefined)
            {
                PlayfabManager.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID("Slot" + _slotIndex), true);
            }

            CloseWindow();
        }

        public override void OnBackKeyPress(out bool stopPropagation)
        {
            // The chest is already opened on the server: back takes its contents, as Claim does.
            stopPropagation = CloseWindowOnBackPress;
            if (CloseWindowOnBackPress)
            {
                OnClaimClicked();
            }
        }
    }
}
