using System.Collections.Generic;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using PlayFab;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private readonly Signal _signalOnPlayerInfoLoaded = new Signal();

        /// <summary>
        /// The player's display name; null until the player's info has been loaded.
        /// </summary>
        public string PlayerName { get; private set; }

        /// <summary>
        /// Dispatched when the player's info (the name) has been loaded from the server.
        /// </summary>
        public Signal SignalOnPlayerInfoLoaded
        {
            get { return _signalOnPlayerInfoLoaded; }
        }

        /// <summary>
        /// Asks the server to put the chest into the slot (cloud script "AddChestToPlayer").
        /// </summary>
        public void AddChestToPlayer(ChestSlotID slotID, ChestID chestID, bool instantOpen)
        {
            ExecuteShopScript("AddChestToPlayer", new Dictionary<string, object>
            {
                { "SlotId", slotID.ToString() },
                { "ChestId", chestID.ToString() },
                { "InstantOpen", instantOpen }
            });
        }

        /// <summary>
        /// Counts a finished match for the daily quest on the server (cloud script
        /// "AfterMatchDailyQuest").
        /// </summary>
        public void AfterMatchDailyQuest()
        {
            ExecuteShopScript("AfterMatchDailyQuest", null);
        }

        /// <summary>
        /// Tells the server that the player watched a rewarded video (cloud script
        /// "LogUseVideoReward").
        /// </summary>
        public void LogUseVideoReward()
        {
            ExecuteShopScript("LogUseVideoReward", null);
        }

        /// <summary>
        /// Clears the player's offer-period data on the server when the period ends (cloud script
        /// "ResetPlayerPeriodData").
        /// </summary>
        public void ResetPlayerPeriodData()
        {
            ExecuteShopScript("ResetPlayerPeriodData", null);
        }

        private void ExecuteShopScript(string functionName, Dictionary<string, object> parameters)
        {
            var request = new ExecuteCloudScriptRequest { FunctionName = functionName, FunctionParameter = parameters };
            PlayFabClientAPI.ExecuteCloudScript(request, null, OnApiError);
        }
    }
}
