// Stand-in for the PlayFab client SDK's leaderboard, player profile and shared group calls (see
// PlayFab.cs): the server holds each player's statistics and the shared groups (clans); a leaderboard
// ranks the statistic's values that it holds, highest first. It records no display name (nothing in
// the game sets one), so a profile and a board's entry name the player by its id. A player's location is the setting
// Location at each sign-in (PlayFab finds it from the player's address), kept in the player's data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        /// <summary>Each player's statistics (name to value), by player id.</summary>
        internal static readonly Dictionary<string, Dictionary<string, int>> Statistics = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>When each statistic next resets, for those the title resets on a period.</summary>
        internal static readonly Dictionary<string, DateTime> NextResets = new Dictionary<string, DateTime>();

        /// <summary>The shared groups by id: their members and data.</summary>
        internal static readonly Dictionary<string, GetSharedGroupDataResult> SharedGroups = new Dictionary<string, GetSharedGroupDataResult>();

        /// <summary>Writes a player's statistic, as the server's own scripts do (or a test's own call).</summary>
        public static void SetStatistic(string playerId, string statisticName, int value)
        {
            Dictionary<string, int> statistics;
            if (!Statistics.TryGetValue(playerId, out statistics)) Statistics[playerId] = statistics = new Dictionary<string, int>();
            statistics[statisticName] = value;
            // A board the title resets on a period (title data "StatisticPeriods", in seconds) starts its
            // next period with the first value written after the last one ended.
            string periods;
            DateTime end;
            var period = TitleData.TryGetValue("StatisticPeriods", out periods) ? (double?)JObject.Parse(periods)[statisticName] : null;
            if (period != null && (!NextResets.TryGetValue(statisticName, out end) || end <= DateTime.UtcNow))
                NextResets[statisticName] = DateTime.UtcNow.AddSeconds(period.Value);
        }

        /// <summary>Sets when a statistic next resets, as the title's settings give it (a test's own call).</summary>
        public static void SetStatisticNextReset(string statisticName, DateTime nextReset)
        {
            NextResets[statisticName] = nextReset;
        }

        /// <summary>
        /// The country a player signs in from, as PlayFab finds it from the address; this machine
        /// has no address to look up, so it is a setting (a test's own call or the start's option).
        /// </summary>
        public static CountryCode Location = CountryCode.US;

        /// <summary>
        /// Holds a shared group (a clan) with its members and data, as the server's own scripts do
        /// (or a test's own call); each member's data keeps the group's id ("ClanID").
        /// </summary>
        public static void SetSharedGroup(string groupId, List<string> members, Dictionary<string, string> data)
        {
            foreach (var member in members) DataOf(member)["ClanID"] = groupId;
            SharedGroups[groupId] = new GetSharedGroupDataResult
            {
                Members = members,
                Data = data.ToDictionary(pair => pair.Key, pair => new SharedGroupDataRecord { Value = pair.Value })
            };
        }

        /// <summary>
        /// "GetCountries": the crowns held (statistic "MPPoints") summed by the players' locations,
        /// most first.
        /// "SetTournamentReward": the reward of a finished tournament (Tournament.cs).
        /// </summary>
        static partial void AddLeaderboardFunctions()
        {
            Functions["GetCountries"] = (player, parameter) =>
            {
                var countries = new JsonArray();
                countries.AddRange(Statistics.Where(p => p.Value.ContainsKey("MPPoints"))
                    .GroupBy(p => LocationOf(p.Key), p => p.Value["MPPoints"])
                    .Select(c => new JsonObject { { "Country", c.Key }, { "Crowns", c.Sum() } }).OrderByDescending(c => c["Crowns"]));
                return countries;
            };
            Functions["SetTournamentReward"] = TournamentReward;
        }

        /// <summary>
        /// Every player holding the statistic, highest value first (ties in the order they were
        /// held), positions from 0. A player without a value is placed last with 0, when asked for.
        /// </summary>
        internal static List<PlayerLeaderboardEntry> Ranking(string statisticName, PlayerProfileViewConstraints constraints, string withPlayer)
        {
            var values = Statistics.Where(p => p.Value.ContainsKey(statisticName))
                .Select(p => new KeyValuePair<string, int>(p.Key, p.Value[statisticName]))
                .OrderByDescending(p => p.Value).ToList();
            if (withPlayer != null && values.All(p => p.Key != withPlayer)) values.Add(new KeyValuePair<string, int>(withPlayer, 0));
            return values.Select((p, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = p.Key,
                DisplayName = p.Key,
                Position = i,
                StatValue = p.Value,
                Profile = constraints != null ? ProfileOf(p.Key, constraints) : null
            }).ToList();
        }

        internal static DateTime? NextResetOf(string statisticName)
        {
            DateTime next;
            return NextResets.TryGetValue(statisticName, out next) ? next : (DateTime?)null;
        }

        /// <summary>The country the player last signed in from; the setting Location for a player who never signed in here.</summary>
        private static string LocationOf(string playerId)
        {
            string location;
            return DataOf(playerId).TryGetValue("Location", out location) ? location : Location.ToString();
        }

        internal static PlayerProfileModel ProfileOf(string playerId, PlayerProfileViewConstraints constraints)
        {
            return new PlayerProfileModel
            {
                PlayerId = playerId,
                DisplayName = constraints.ShowDisplayName ? playerId : null,
                Locations = constraints.ShowLocations ? new List<LocationModel> { new LocationModel { CountryCode = (CountryCode)Enum.Parse(typeof(CountryCode), LocationOf(playerId)) } } : null,
                Tags = constraints.ShowTags ? new List<TagModel>() : null
            };
        }
    }

    public static partial class PlayFabClientAPI
    {
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                var entries = PlayFabServer.Ranking(request.StatisticName, request.ProfileConstraints, null);
                resultCallback?.Invoke(new GetLeaderboardResult { Leaderboard = entries.Take(request.MaxResultsCount ?? 10).ToList(), NextReset = PlayFabServer.NextResetOf(request.StatisticName) });
            });
        }

        /// <summary>The rows around the player (the signed-in one when none is named), the player in the middle.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                string around = request.PlayFabId ?? player;
                var entries = PlayFabServer.Ranking(request.StatisticName, request.ProfileConstraints, around);
                int count = request.MaxResultsCount ?? 10;
                int position = entries.FindIndex(e => e.PlayFabId == around);
                int start = Math.Max(0, Math.Min(position - count / 2, entries.Count - count));
                resultCallback?.Invoke(new GetLeaderboardAroundPlayerResult { Leaderboard = entries.Skip(start).Take(count).ToList(), NextReset = PlayFabServer.NextResetOf(request.StatisticName) });
            });
        }

        /// <summary>Refused for a player the server does not know (no account and no statistics).</summary>
        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                string id = request.PlayFabId ?? player;
                if (!PlayFabServer.Accounts.ContainsValue(id) && !PlayFabServer.Statistics.ContainsKey(id))
                {
                    errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.AccountNotFound, ErrorMessage = "Profile not found" });
                    return;
                }
                var constraints = request.ProfileConstraints ?? new PlayerProfileViewConstraints();
                resultCallback?.Invoke(new GetPlayerProfileResult { PlayerProfile = PlayFabServer.ProfileOf(id, constraints) });
            });
        }

        /// <summary>The group's data (the given keys, or all) and, when asked, its members; refused for an unknown group.</summary>
        public static void GetSharedGroupData(GetSharedGroupDataRequest request, Action<GetSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                GetSharedGroupDataResult group;
                if (request.SharedGroupId == null || !PlayFabServer.SharedGroups.TryGetValue(request.SharedGroupId, out group))
                {
                    errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.InvalidParams, ErrorMessage = "Shared group not found" });
                    return;
                }
                resultCallback?.Invoke(new GetSharedGroupDataResult
                {
                    Data = group.Data.Where(p => request.Keys == null || request.Keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value),
                    Members = request.GetMembers == true ? new List<string>(group.Members) : null
                });
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLocations;
        public bool ShowStatistics;
        public bool ShowTags;
    }

    /// <summary>Country codes (ISO 3166-1 alpha-2).</summary>
    public enum CountryCode
    {
        AF, AX, AL, DZ, AS, AD, AO, AI, AQ, AG, AR, AM, AW, AU, AT, AZ, BS, BH, BD, BB, BY, BE, BZ, BJ, BM, BT, BO, BQ, BA, BW, BV, BR, IO, BN, BG, BF, BI,
        KH, CM, CA, CV, KY, CF, TD, CL, CN, CX, CC, CO, KM, CG, CD, CK, CR, CI, HR, CU, CW, CY, CZ, DK, DJ, DM, DO, EC, EG, SV, GQ, ER, EE, ET, FK, FO, FJ,
        FI, FR, GF, PF, TF, GA, GM, GE, DE, GH, GI, GR, GL, GD, GP, GU, GT, GG, GN, GW, GY, HT, HM, VA, HN, HK, HU, IS, IN, ID, IR, IQ, IE, IM, IL, IT, JM,
        JP, JE, JO, KZ, KE, KI, KP, KR, KW, KG, LA, LV, LB, LS, LR, LY, LI, LT, LU, MO, MK, MG, MW, MY, MV, ML, MT, MH, MQ, MR, MU, YT, MX, FM, MD, MC, MN,
        ME, MS, MA, MZ, MM, NA, NR, NP, NL, NC, NZ, NI, NE, NG, NU, NF, MP, NO, OM, PK, PW, PS, PA, PG, PY, PE, PH, PN, PL, PT, PR, QA, RE, RO, RU, RW, BL,
        SH, KN, LC, MF, PM, VC, WS, SM, ST, SA, SN, RS, SC, SL, SG, SX, SK, SI, SB, SO, ZA, GS, SS, ES, LK, SD, SR, SJ, SZ, SE, CH, SY, TW, TJ, TZ, TH, TL,
        TG, TK, TO, TT, TN, TR, TM, TC, TV, UG, UA, AE, GB, US, UM, UY, UZ, VU, VE, VN, VI, WF, EH, YE, ZM, ZW
    }

    public class LocationModel
    {
        public CountryCode? CountryCode;
    }

    public class TagModel
    {
        public string TagValue;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public List<LocationModel> Locations;
        public List<TagModel> Tags;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public string PlayFabId;
        public int Position;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string PlayFabId;
        public string StatisticName;
        public int? MaxResultsCount;
        public int? Version;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    public class GetPlayerProfileRequest
    {
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerProfileResult
    {
        public PlayerProfileModel PlayerProfile;
    }

    public class GetSharedGroupDataRequest
    {
        public string SharedGroupId;
        public List<string> Keys;
        public bool? GetMembers;
    }

    public class SharedGroupDataRecord
    {
        public string Value;
    }

    public class GetSharedGroupDataResult
    {
        public Dictionary<string, SharedGroupDataRecord> Data;
        public List<string> Members;
    }
}
