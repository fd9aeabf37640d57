/*
 * At sign-in, sends three independent PlayFab requests whose callbacks may arrive in any order.
 * Title data sets the card balance and the prices. User data fills the chest slots, XP and each
 * season's saved matches, claimed chests and team quality. The profile sets the name and country.
 * The title-data and user-data handlers each report one loading step through
 * UpdateLoadingProgress, while the profile handler dispatches SignalOnPlayerInfoLoaded. A failed
 * request goes to OnApiError and reports nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        /// <summary>
        /// Created once and readonly, so the XP listener below always attaches to the same profile.
        /// </summary>
        private readonly PlayerProfile _player = new PlayerProfile();

        /// <summary>
        /// The signed-in player's progress (XP, level).
        /// </summary>
        public PlayerProfile Player
        {
            get { return _player; }
        }

        /// <summary>
        /// Loads at sign-in what the server holds for the game and the player: the title's card
        /// balance ("CardsStats") and prices, the player's chest slots, XP and campaign progress with
        /// each season's team quality (each a loading step), and the player's profile (name and country).
        /// </summary>
        private void LoadPlayerInfo()
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { "CardsStats", "Prices" } }, OnTitleDataLoaded, OnApiError);
            var keys = new List<string> { "ChestSlots", "XP" };
            // The seasons must already be loaded, because the keys come from them. Example: a
            // season with ID S1 at index 0 adds "S1", "CampaignChestsClaimedS1" and
            // "TeamQuality0".
            foreach (ASeason season in SoccerCampaignsManager.Instance.Seasons)
                keys.AddRange(new[] { season.UniqueID.Value, "CampaignChestsClaimed" + season.UniqueID.Value,
                    "TeamQuality" + SoccerCampaignsManager.Instance.GetSeasonIndex(season.UniqueID.Value) });
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = keys }, OnPlayerDataLoaded, OnApiError);
            var profile = new GetPlayerProfileRequest { ProfileConstraints = new PlayerProfileViewConstraints { ShowDisplayName = true, ShowLocations = true } };
            PlayFabClientAPI.GetPlayerProfile(profile, OnPlayerProfileLoaded, OnApiError);
        }

        private void OnTitleDataLoaded(GetTitleDataResult result)
        {
            string value;
            if (result.Data.TryGetValue("CardsStats", out value))
                JsonUtility.FromJson<CardsStats>(value).SetConstant();
            if (result.Data.TryGetValue("Prices", out value))
            {
                // Prices is a JSON object that maps a PriceNames name to an object with a currency
                // abbreviation ID and an Amount. An unknown price name throws in Enum.Parse, and
                // an unknown abbreviation throws in the Abbreviations lookup.
                foreach (var price in JsonWrapper.DeserializeObject<JsonObject>(value))
                {
                    var amount = (JsonObject)price.Value;
                    Currency.SetPrice((PriceNames)Enum.Parse(typeof(PriceNames), price.Key),
                        new CurrencyAmount(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[(string)amount["ID"]]), Convert.ToInt64(amount["Amount"])));
                }
            }
            UpdateLoadingProgress();
        }

        private void OnPlayerDataLoaded(GetUserDataResult result)
        {
            UserDataRecord record;
            if (result.Data.TryGetValue("ChestSlots", out record))
            {
                // The server holds a bare array, which JsonUtility cannot read at top level, so it
                // is wrapped as the SlotRewards field of an object first.
                ChestManager.Instance.SetSlotRewards(JsonUtility.FromJson<ChestsData>("{\"SlotRewards\":" + record.Value + "}").SlotRewards);
                ChestManager.Instance.AddChestsToSlots(false);
            }
            // SaveXP is detached while XP loads, so nothing the load changes is written back to
            // the server. Removing it before adding it keeps a single subscription if this runs
            // again.
            _player.SignalOnXPChanged.RemoveListener(SaveXP);
            if (result.Data.TryGetValue("XP", out record))
                _player.LoadXP(int.Parse(record.Value));
            _player.SignalOnXPChanged.AddListener(SaveXP);
            // The foreach casts every season to SoccerSeason, so each one must be a SoccerSeason.
            foreach (SoccerSeason season in SoccerCampaignsManager.Instance.Seasons)
            {
                // The season's matches as SaveIfNeeded saved them, each into its match, and the
                // season's chests claimed, as the server counts them, and the team quality
                // SavePlayerQuality saved for it.
                if (result.Data.TryGetValue(season.UniqueID.Value, out record))
                    foreach (JObject saved in JArray.Parse(record.Value))
                        JsonConvert.PopulateObject(saved.ToString(), season.GetSeasonMatch((string)saved["ID"]).MatchSO);
                if (result.Data.TryGetValue("CampaignChestsClaimed" + season.UniqueID.Value, out record))
                    season.LastRewardClaimed = int.Parse(record.Value);
                if (result.Data.TryGetValue("TeamQuality" + SoccerCampaignsManager.Instance.GetSeasonIndex(season.UniqueID.Value), out record))
                    season.StartingQuality = float.Parse(record.Value, CultureInfo.InvariantCulture);
            }
            // This runs once, after every season has been updated.
            SoccerCampaignsManager.Instance.RefreshLatestMatchProperties();
            UpdateLoadingProgress();
        }

        /// <summary>
        /// Keeps the player's XP in the player's data on the server.
        /// </summary>
        private void SaveXP(int xp)
        {
            // No success callback is passed, so the save goes out without waiting for an answer.
            // Only failures reach OnApiError.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "XP", xp.ToString() } } }, null, OnApiError);
        }

        private void OnPlayerProfileLoaded(GetPlayerProfileResult result)
        {
            PlayerName = result.PlayerProfile.DisplayName;
            var locations = result.PlayerProfile.Locations;
            // Only the first location is used. CountryCode is nullable, and its enum name becomes
            // the stored country.
            if (locations != null && locations.Count > 0 && locations[0].CountryCode.HasValue)
                MultiplayerData.PlayerCountry = locations[0].CountryCode.Value.ToString();
            // The signal fires even when no country was found.
            SignalOnPlayerInfoLoaded.Dispatch();
        }
    }
}
