using System;
using System.Collections.Generic;
using PlayFab.Json;

namespace Assets.Scripts.Data.Multiplayer
{
    /// <summary>
    /// A clan as a list of clans to join shows it: its ID, name and badge.
    /// </summary>
    public class ClanSimpleData
    {
        public string ClanID;
        public string ClanName;
        public int FlagData;

        /// <summary>
        /// The server's table of clans: each key a clan ID, each value the clan's settings (a JSON
        /// object or its text, with the keys of ClanData's "Settings").
        /// </summary>
        public static List<ClanSimpleData> ParseJSONClansTable(JsonObject table)
        {
            var clans = new List<ClanSimpleData>();
            foreach (var pair in table)
            {
                var settings = pair.Value as JsonObject ?? JsonWrapper.DeserializeObject<JsonObject>(Convert.ToString(pair.Value));
                object name, flag;
                settings.TryGetValue("ClanName", out name);
                settings.TryGetValue("ClanFlag", out flag);
                clans.Add(new ClanSimpleData { ClanID = pair.Key, ClanName = name as string, FlagData = Convert.ToInt32(flag) });
            }
            return clans;
        }
    }
}
