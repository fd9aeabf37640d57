using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private PlayFabResultChecker _resultChecker;
        private readonly Signal<int> _onTryClanCreated = new Signal<int>();
        private readonly Signal<int> _onMemberAddToClan = new Signal<int>();
        private readonly Signal<bool, string> _signalOnQuestboardChanged = new Signal<bool, string>();

        /// <summary>
        /// Dispatched with the answer to creating a clan: 0 when created, else the server's error
        /// code (-1 for none).
        /// </summary>
        public Signal<int> OnTryClanCreated
        {
            get { return _onTryClanCreated; }
        }

        /// <summary>
        /// Dispatched with the server's error code when a member could not join the clan.
        /// </summary>
        public Signal<int> OnMemberAddToClan
        {
            get { return _onMemberAddToClan; }
        }

        /// <summary>
        /// Dispatched when a quest was claimed: the server's flag and the quest's ID.
        /// </summary>
        public Signal<bool, string> SignalOnQuestboardChanged
        {
            get { return _signalOnQuestboardChanged; }
        }

        /// <summary>
        /// The player's rank on the crowns board before the last league match.
        /// </summary>
        public int LastPlayerPosition { get; set; }

        /// <summary>
        /// The player's quests as the server last gave them (GetQuestboard).
        /// </summary>
        public Questboard Qboard { get; private set; } = new Questboard();

        [Serializable]
        public class Quest
        {
            public string id;
            public bool claimed;
            public int value;
        }

        [Serializable]
        public class Questboard
        {
            public List<Quest> QuestsData = new List<Quest>();
        }

        /// <summary>
        /// Hands a cloud script's answer to the PlayFabResultChecker's handler named for the
        /// function, as Unity's SendMessage does; a function without a handler needs nothing done.
        /// </summary>
        private void OnCloudScriptResult(ExecuteCloudScriptResult result)
        {
            if (_resultChecker == null)
            {
                _resultChecker = FindObjectOfType<PlayFabResultChecker>();
            }
            if (_resultChecker != null)
            {
                _resultChecker.SendMessage(result.FunctionName, result.FunctionResult, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Signs the player in again.
        /// </summary>
        public void Reconnect()
        {
            Login();
        }

        /// <summary>
        /// Runs the chest slots' timer (the chest unlocking) for the seconds the server gives.
        /// </summary>
        public void StartTimer(int seconds)
        {
            var slot = FindObjectOfType<LinkedChestTimer>();
            if (slot != null)
            {
                slot.GroupTimer.StartTimer(seconds, slot.GroupTimer.TimerParam);
            }
        }

        /// <summary>
        /// Asks the server for the player's quests (the "Questboard" of the player's data).
        /// </summary>
        public void GetQuestboard()
        {
            var request = new GetUserDataRequest { Keys = new List<string> { "Questboard" } };
            PlayFabClientAPI.GetUserData(request, result =>
            {
                UserDataRecord questboard;
                if (result.Data.TryGetValue("Questboard", out questboard))
                {
                    SetQuestboard(questboard.Value);
                }
            }, OnApiError);
        }

        /// <summary>
        /// Takes the quests from the server's JSON ({"QuestsData":[{"id","claimed","value"}]}).
        /// </summary>
        public void SetQuestboard(string questboard)
        {
            Qboard = JsonUtility.FromJson<Questboard>(questboard);
        }

        /// <summary>
        /// Asks the server for the next tournament opponent (cloud script "GetTournamentOpponent"),
        /// sent as the league opponent is; the answer waits in MultiplayerData.NextOpponent.
        /// </summary>
        public void GetTournamentOpponent()
        {
            var team = MultiplayerData.GetPlayerTeamSetups().Select(setup => new Dictionary<string, object>
            {
                { "CardID", CardIDUtils.ToStringID(setup.CardID) },
                { "Level", setup.Level }
            }).ToList();
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetTournamentOpponent",
                FunctionParameter = new Dictionary<string, object> { { "Crowns", Crowns }, { "Team", team } }
            };
            PlayFabClientAPI.ExecuteCloudScript(request, OnOpponentTeamLoaded, OnApiError);
        }

        /// <summary>
        /// Takes the settings of the clan the player created ("ClanID", "ClanName", "ClanFlag",
        /// "ClanMaxMembers", "Owner", "Private", "CrownLimit") as the player's clan.
        /// </summary>
        public void ParseCreatedClanSettings(string settings)
        {
            var json = JsonWrapper.DeserializeObject<JsonObject>(settings);
            Clan.ClanID = (string)json["ClanID"];
            Clan.SetUpClanSettings((string)json["ClanName"], Convert.ToInt32(json["ClanFlag"]), Convert.ToInt32(json["ClanMaxMembers"]),
                (string)json["Owner"], Convert.ToBoolean(json["Private"]), Convert.ToInt32(json["CrownLimit"]));
        }

        /// <summary>
        /// Applies the server's new day: the tournament matches played today ("dailyMatches").
        /// </summary>
        public void ParseDailyData(JsonObject data)
        {
            object dailyMatches;
            if (data.TryGetValue("dailyMatches", out dailyMatches))
            {
                GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = Convert.ToInt32(dailyMatches);
            }
        }

        /// <summary>
        /// Applies the offers' new period: its card offers ("Cards") and the seconds it lasts
        /// ("PeriodSeconds").
        /// </summary>
        public void ParsePeriodData(JsonObject data, uint version)
        {
            object cards, seconds;
            if (data.TryGetValue("Cards", out cards))
            {
                SetCardOffer(cards);
            }
            if (data.TryGetValue("PeriodSeconds", out seconds))
            {
                RechargeTimeSet(seconds);
            }
        }

        /// <summary>
        /// The offers' period is not over yet: it runs for the seconds the server gives.
        /// </summary>
        public void RechargeTimeSet(object seconds)
        {
            OfferManager.Instance.SetPeriodTimer(Convert.ToDouble(seconds));
        }

        /// <summary>
        /// Gives the shop the server's card offers (a list); false when they are not a list.
        /// </summary>
        public bool SetCardOffer(object cards)
        {
            var offers = cards as JsonArray;
            if (offers == null)
            {
                return false;
            }
            OfferManager.Instance.SetCardOffer(offers.Select(offer => new CardOffer()).ToList());
            return true;
        }

        /// <summary>
        /// Applies the piggy bank data the server wrote: its version, and the balance when the
        /// answer holds one.
        /// </summary>
        public void ParsePiggyBankData(JsonObject data, uint version)
        {
            object balance;
            PiggyBankManager.Instance.DataVersion = version;
            if (data.TryGetValue("Balance", out balance))
            {
                PiggyBankManager.Instance.Balance = Convert.ToInt32(balance);
            }
        }

        /// <summary>
        /// Chests open with no unlock time for the seconds the server gives ({"Seconds"}).
        /// </summary>
        public void ParseNoChestTimers(JsonObject data, uint version)
        {
            ChestManager.Instance.InstantChestsTimer.StartTimer(Convert.ToDouble(data["Seconds"]));
            ChestManager.Instance.InstantChestsTimerVersion = version;
        }

        public void ParseNoChestTimers(string data, uint version)
        {
            ParseNoChestTimers(JsonWrapper.DeserializeObject<JsonObject>(data), version);
        }

        /// <summary>
        /// The coins won are multiplied for the seconds the server gives ({"Multiplier", "Seconds"}).
        /// </summary>
        public void ParseIncomeMultiplier(JsonObject data)
        {
            GlobalData.ApplicationData.CoinsMultiplier = Convert.ToInt32(data["Multiplier"]);
            GlobalData.ApplicationDS.Save();
            TimerManager.Instance.tm.StartTimer(SoccerCurrency.CoinMultiplierTimerID, Convert.ToDouble(data["Seconds"]), null);
            CoinMultiplierPurchaser.CoinMultiplierBought.Dispatch();
        }

        public void ParseIncomeMultiplier(string data)
        {
            ParseIncomeMultiplier(JsonWrapper.DeserializeObject<JsonObject>(data));
        }

        /// <summary>
        /// Takes the player's subscriptions: the seconds left of each, by ID.
        /// </summary>
        public void ParseSubscribedSubscriptions(JsonObject subscriptions, uint version)
        {
            var manager = SubscriptionsManager.Instance;
            manager.Subscribed.Clear();
            foreach (var subscription in subscriptions)
            {
                manager.Subscribed[subscription.Key] = DateTime.UtcNow.AddSeconds(Convert.ToDouble(subscription.Value));
            }
            manager.DataVersion = version;
        }
    }
}
