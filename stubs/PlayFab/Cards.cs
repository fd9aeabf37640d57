// Stand-in for the PlayFab cloud scripts of the album ("UpgradeCard", "EvolveCard"), part of the
// in-memory server in PlayFab.cs. The server keeps each player's cards (items by their ID: the copies
// "RemainingUses" and the level "lvl") and takes an upgrade's or an evolve's price, as the call sends
// it, from the player's coins (CO); an evolve is answered with the card held. A card the server holds
// no record of is taken at level 1 with no copies.
using System;
using System.Collections.Generic;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        /// <summary>A card the server holds for a player.</summary>
        internal class HeldCard
        {
            public int RemainingUses;
            public int Level = 1;
        }

        /// <summary>Each player's cards by item ID, by player id.</summary>
        internal static readonly Dictionary<string, Dictionary<string, HeldCard>> Items = new Dictionary<string, Dictionary<string, HeldCard>>();

        static partial void AddAlbumFunctions()
        {
            Functions["UpgradeCard"] = UpgradeCard;
            Functions["EvolveCard"] = (player, parameter) => TakePrice(player, parameter) ?? CardAnswer(Arg(parameter, "ItemId"), CardOf(player, Arg(parameter, "ItemId")));
        }

        private static Dictionary<string, HeldCard> ItemsOf(string player)
        {
            Dictionary<string, HeldCard> items;
            if (!Items.TryGetValue(player, out items)) Items[player] = items = new Dictionary<string, HeldCard>();
            return items;
        }

        private static HeldCard CardOf(string player, string itemId)
        {
            HeldCard card;
            if (!ItemsOf(player).TryGetValue(itemId, out card)) ItemsOf(player)[itemId] = card = new HeldCard();
            return card;
        }

        /// <summary>The card as its item: {ItemId, RemainingUses, CustomData: {lvl}}.</summary>
        private static JsonObject CardAnswer(string itemId, HeldCard card)
        {
            return new JsonObject { { "ItemId", itemId }, { "RemainingUses", (long)card.RemainingUses }, { "CustomData", new JsonObject { { "lvl", (long)card.Level } } } };
        }

        /// <summary>Takes the call's "Price" in coins; "Error" when the coins are short, else null.</summary>
        private static JsonObject TakePrice(string player, object parameter)
        {
            int price = Convert.ToInt32(Arg(parameter, "Price"));
            int balance;
            CurrencyOf(player).TryGetValue("CO", out balance);
            if (balance < price) return new JsonObject { { "Error", "InsufficientFunds" } };
            ChangeCurrency(player, "CO", -price);
            return null;
        }

        /// <summary>Takes the call's "Price" in coins and raises the card's level by one; "Error" when the coins are short.</summary>
        private static object UpgradeCard(string player, object parameter)
        {
            var error = TakePrice(player, parameter);
            if (error != null) return error;
            var card = CardOf(player, Arg(parameter, "ItemId"));
            card.Level++;
            return CardAnswer(Arg(parameter, "ItemId"), card);
        }
    }
}
