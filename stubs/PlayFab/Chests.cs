// Stand-in for the PlayFab cloud scripts of the chests and the daily rewards, part of the in-memory
// server in PlayFab.cs. The server keeps each player's four chest slots and daily reward state in the
// player's data; what a chest holds (its unlock time "UT", currencies "Currs", cards "Cards" and "Gift") is the
// title's data "Chests" (TitleData.json, next to the game's code). The answers are in the shape
// the game's reply handlers (PlayFabResultChecker) read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        private static Dictionary<string, string> titleData;

        /// <summary>
        /// The title's data by key, as its owner set it: TitleData.json next to the game's code (an object
        /// whose values are served as their JSON text). It stays when the players are forgotten.
        /// </summary>
        internal static Dictionary<string, string> TitleData
        {
            get
            {
                if (titleData != null) return titleData;
                var path = Path.Combine(AppContext.BaseDirectory, "TitleData.json");
                titleData = File.Exists(path)
                    ? JObject.Parse(File.ReadAllText(path)).Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))
                    : new Dictionary<string, string>();
                return titleData;
            }
        }

        static partial void AddChestFunctions()
        {
            Functions["AddChestToPlayer"] = AddChestToPlayer;
            Functions["OpenChest"] = (player, parameter) => OpenSlot(player, Arg(parameter, "SlotId"));
            Functions["SkipSlotChest"] = SkipSlotChest;
            Functions["InitializeDailyReward"] = (player, parameter) => DailyReward(player);
            Functions["ClaimDailyReward"] = ClaimDailyReward;
        }

        private static string Arg(object parameter, string key)
        {
            object value;
            return ((IDictionary<string, object>)parameter).TryGetValue(key, out value) ? Convert.ToString(value) : null;
        }

        private static JArray Slots(string player)
        {
            string slots;
            return DataOf(player).TryGetValue("ChestSlots", out slots) ? JArray.Parse(slots) : new JArray();
        }

        /// <summary>A chest as the title's data describes it, in a slot: {ChestId, SlotId, UT, Cards, Currs, Gift}.</summary>
        internal static JObject ChestReward(string chestId, string slotId)
        {
            string chests;
            var described = TitleData.TryGetValue("Chests", out chests)
                ? JArray.Parse(chests).OfType<JObject>().FirstOrDefault(c => (string)c["ChestId"] == chestId) : null;
            return new JObject
            {
                { "ChestId", chestId }, { "SlotId", slotId },
                { "UT", described != null ? described["UT"] : 0 },
                { "Cards", described != null && described["Cards"] != null ? described["Cards"] : new JArray() },
                { "Currs", described != null && described["Currs"] != null ? described["Currs"] : new JArray() },
                { "Gift", described != null && described["Gift"] != null ? described["Gift"] : 0 }
            };
        }

        /// <summary>
        /// Puts the chest into the slot and answers the slots held, with the call's "FirstUpdate" (or -1);
        /// a chest opened at once (another slot, or "InstantOpen") is answered alone. The period's free
        /// chest ("FreeChest") is marked taken until the next period (ResetPeriodData, Shop.cs).
        /// </summary>
        private static object AddChestToPlayer(string player, object parameter)
        {
            string slotId = Arg(parameter, "SlotId");
            if (Arg(parameter, "FreeChest") == "True") DataOf(player)["FreeChestTaken"] = "true";
            var chest = ChestReward(Arg(parameter, "ChestId"), slotId);
            if (!slotId.StartsWith("Slot") || Arg(parameter, "InstantOpen") == "True")
            {
                chest["SlotRewards"] = new JArray();
                return new JsonObject { { "Data", chest.ToString(Formatting.None) } };
            }

            var slots = Slots(player);
            foreach (var held in slots.Where(s => (string)s["SlotId"] == slotId).ToList()) held.Remove();
            slots.Add(chest);
            DataOf(player)["ChestSlots"] = slots.ToString(Formatting.None);
            string firstUpdate = Arg(parameter, "FirstUpdate");
            return new JsonObject
            {
                { "Data", new JObject { { "SlotRewards", slots } }.ToString(Formatting.None) },
                { "firstUpdate", firstUpdate != null ? Convert.ToInt64(firstUpdate) : -1L }
            };
        }

        /// <summary>Empties the slot and answers its index from 0 ("Slot"); "Fail" when it holds no chest.</summary>
        private static object OpenSlot(string player, string slotId)
        {
            var slots = Slots(player);
            var held = slots.FirstOrDefault(s => (string)s["SlotId"] == slotId);
            if (held == null) return new JsonObject { { "Fail", "NoChest" } };
            held.Remove();
            DataOf(player)["ChestSlots"] = slots.ToString(Formatting.None);
            return new JsonObject { { "Slot", long.Parse(slotId.Substring(4)) - 1 } };
        }

        /// <summary>Takes the call's "Price" in diamonds (DI) and answers the slot's index from 0; "Fail" when the balance is short.</summary>
        private static object SkipSlotChest(string player, object parameter)
        {
            int price = Convert.ToInt32(Arg(parameter, "Price"));
            int balance;
            CurrencyOf(player).TryGetValue("DI", out balance);
            if (balance < price) return new JsonObject { { "Fail", "InsufficientFunds" } };
            ChangeCurrency(player, "DI", -price);
            return new JsonObject { { "Slot", long.Parse(Arg(parameter, "SlotId").Substring(4)) - 1 } };
        }

        /// <summary>The daily reward state held: the day to claim next and the seconds until then.</summary>
        private static object DailyReward(string player)
        {
            string day, next;
            var data = DataOf(player);
            long seconds = data.TryGetValue("DailyRewardNext", out next) ? Math.Max(0L, (long)TimeSpan.FromTicks(long.Parse(next) - DateTime.UtcNow.Ticks).TotalSeconds) : 0L;
            return new JsonObject
            {
                { "DailyRewardIndex", data.TryGetValue("DailyRewardIndex", out day) ? long.Parse(day) : 0L },
                { "NextRewardSeconds", seconds }
            };
        }

        /// <summary>Keeps the call's "NextDay" and the time "NextRewardSeconds" from now, and answers them.</summary>
        private static object ClaimDailyReward(string player, object parameter)
        {
            var data = DataOf(player);
            data["DailyRewardIndex"] = Arg(parameter, "NextDay");
            data["DailyRewardNext"] = (DateTime.UtcNow.Ticks + TimeSpan.FromSeconds(Convert.ToInt64(Arg(parameter, "NextRewardSeconds"))).Ticks).ToString();
            return DailyReward(player);
        }
    }
}
