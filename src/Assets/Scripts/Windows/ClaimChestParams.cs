/*
 * Plain data passed as a window context. The constructor stores each argument as given, so the two
 * lists are shared with the caller, not copied, and a later change to them shows up here.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The context of the claim window: the chest and what it gives.
    /// </summary>
    public class ClaimChestParams
    {
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;
        public List<CurrencyAmount> Currencies;
        public List<CardAmount> Cards;
        public int Gift;

        public ClaimChestParams(ChestID chestID, ChestSecondaryID secondaryID, List<CurrencyAmount> currencies, List<CardAmount> cards, int gift)
        {
            ChestID = chestID;
            SecondaryID = secondaryID;
            Currencies = currencies;
            Cards = cards;
            Gift = gift;
        }
    }
}
