// Stand-in for the PlayFab cloud scripts of the league opponent ("GetOpponentTeam") and the campaign's
// season chest ("ClaimCampaignChest"), part of the in-memory server in PlayFab.cs. There is no other
// player here: the opponent is the calling player, with the team and crowns the call sends.
using System.Collections.Generic;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        static partial void AddCampaignFunctions()
        {
            Functions["ClaimCampaignChest"] = ClaimCampaignChest;
        }

        /// <summary>
        /// The answer to "ClaimCampaignChest": the call's season, and a chest whose Data is true, which
        /// the server holds nothing more for (no contents to show).
        /// </summary>
        internal static JsonObject ClaimCampaignChest(string player, object functionParameter)
        {
            var args = (IDictionary<string, object>)functionParameter;
            return new JsonObject
            {
                { "Chest", new JsonObject { { "Data", true } } },
                { "seasonId", args["seasonId"] }
            };
        }

        /// <summary>The answer to "GetOpponentTeam": the player as the opponent, with the call's "Crowns" and "Team".</summary>
        internal static JsonObject GetOpponentTeam(string player, object functionParameter)
        {
            var args = (IDictionary<string, object>)functionParameter;
            var cards = new JsonArray();
            foreach (var card in (IEnumerable<object>)args["Team"])
            {
                var setup = (IDictionary<string, object>)card;
                cards.Add(new JsonObject { { "CardID", setup["CardID"] }, { "Level", System.Convert.ToInt64(setup["Level"]) } });
            }

            return new JsonObject
            {
                { "PlayfabID", player },
                { "Name", player },
                { "Country", "" },
                { "Crowns", System.Convert.ToInt64(args["Crowns"]) },
                { "Type", "Player" },
                { "Cards", cards }
            };
        }
    }
}
