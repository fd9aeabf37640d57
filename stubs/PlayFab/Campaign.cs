// Stand-in for the PlayFab cloud scripts of the league opponent ("GetOpponentTeam"), the campaign's
// season chest ("ClaimCampaignChest") and season's team quality ("SavePlayerTeamQualityNew"), part of
// the in-memory server in PlayFab.cs. There is no other player here: the opponent is the calling
// player, with the team and crowns the call sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        static partial void AddCampaignFunctions()
        {
            Functions["ClaimCampaignChest"] = ClaimCampaignChest;
            Functions["SavePlayerTeamQualityNew"] = SaveTeamQuality;
        }

        /// <summary>
        /// "SavePlayerTeamQualityNew": keeps the call's "Quality" in the player's data as
        /// "TeamQuality" and the call's "SeasonIndex"; there is no answer.
        /// </summary>
        internal static object SaveTeamQuality(string player, object functionParameter)
        {
            var args = (IDictionary<string, object>)functionParameter;
            DataOf(player)["TeamQuality" + args["SeasonIndex"]] = Convert.ToString(args["Quality"], CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>
        /// The answer to "ClaimCampaignChest": the call's season, and the season's next chest of the
        /// title's data "CampaignChests" (season to chest IDs; the last one again once all are claimed),
        /// opened at once as AddChestToPlayer answers it. The claims are counted in the player's data.
        /// </summary>
        internal static JsonObject ClaimCampaignChest(string player, object functionParameter)
        {
            var args = (IDictionary<string, object>)functionParameter;
            string seasonId = (string)args["seasonId"], claimed, chests;
            var seasonChests = TitleData.TryGetValue("CampaignChests", out chests) ? JObject.Parse(chests)[seasonId] as JArray : null;
            if (seasonChests == null || seasonChests.Count == 0) return new JsonObject { { "Fail", "NoChest" } };
            int count = DataOf(player).TryGetValue("CampaignChestsClaimed" + seasonId, out claimed) ? int.Parse(claimed) : 0;
            DataOf(player)["CampaignChestsClaimed" + seasonId] = (count + 1).ToString();
            var chest = ChestReward((string)seasonChests[Math.Min(count, seasonChests.Count - 1)], "Undefined");
            chest["SlotRewards"] = new JArray();
            return new JsonObject
            {
                { "Chest", new JsonObject { { "Data", chest.ToString(Formatting.None) } } },
                { "seasonId", seasonId }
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
