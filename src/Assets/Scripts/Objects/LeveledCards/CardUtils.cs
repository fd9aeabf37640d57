using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// Changes to the player's cards and team.
    /// </summary>
    public static class CardUtils
    {
        /// <summary>
        /// Adds copies of a card; with unlock the player owns it from now on, and a card owned for
        /// the first time is new.
        /// </summary>
        public static void AddCards(CardID cardID, int amount, bool unlock)
        {
            CardData data = CardData.GetCachedCardData(cardID);
            data.NumOfCardsOwned += amount;
            UnityEngine.Debug.LogFormat("Cards: {0} x{1} added", cardID, amount);
            if (unlock && !data.Owned)
            {
                data.Owned = true;
                data.NewCard = true;
            }
        }

        /// <summary>
        /// Gives the player the cards: each is owned from now on. With notify the change is
        /// announced (CardData.SignalNotifyChange).
        /// </summary>
        public static void UnlockAndAddCards(List<CardAmount> cards, bool notify = false)
        {
            foreach (CardAmount card in cards)
            {
                AddCards(card.CardID, card.Amount, true);
            }
            if (notify)
            {
                CardData.SignalNotifyChange.Dispatch();
            }
        }

        /// <summary>
        /// Makes the card the player's current card.
        /// </summary>
        public static void SelectCard(CardID cardID)
        {
            GlobalData.CampaignGlobalData.CurrentLeveledCardID = cardID;
        }

        /// <summary>
        /// The number of team positions (main and alternate) that hold a card.
        /// </summary>
        public static int GetNumOfOccupiedTeamSlots()
        {
            var campaign = GlobalData.CampaignGlobalData;
            CardID[] ids =
            {
                campaign.AttackerEnumID,
                campaign.MidfielderEnumID,
                campaign.DefenderEnumID,
                campaign.GoalKeeperEnumID,
                campaign.AltAttackerEnumID,
                campaign.AltMidfielderEnumID,
                campaign.AltDefenderEnumID,
                campaign.AltGoalKeeperEnumID
            };

            int occupied = 0;
            foreach (CardID id in ids)
            {
                if (id != CardID.Undefined)
                {
                    occupied++;
                }
            }
            return occupied;
        }
    }
}
