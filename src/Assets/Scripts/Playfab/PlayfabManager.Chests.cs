using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using PlayFab.Json;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        private readonly Signal _onFreeChestLoaded = new Signal();
        private readonly Signal _onSkullChestLoaded = new Signal();

        /// <summary>
        /// Dispatched when the server's answer for the free chest has come (or failed).
        /// </summary>
        public Signal OnFreeChestLoaded
        {
            get { return _onFreeChestLoaded; }
        }

        /// <summary>
        /// Dispatched when the server's answer for the skull chest has come (or failed).
        /// </summary>
        public Signal OnSkullChestLoaded
        {
            get { return _onSkullChestLoaded; }
        }

        /// <summary>
        /// Asks the server for a chest (cloud script "AddChestToPlayer"): into one of the four slots,
        /// or opened at once (the free and the skull chest). A firstUpdate of 0 or more is the time
        /// in seconds the answer brings back for the slots' timer; -1 for none.
        /// </summary>
        public void AddChestToPlayer(ChestSlotID slotID, ChestID chestID, bool instantOpen, bool freeChest, bool skullChest, int firstUpdate)
        {
            ExecuteCloudScript("AddChestToPlayer", new Dictionary<string, object>
            {
                { "SlotId", slotID.ToString() },
                { "ChestId", ChestIDUtils.ChestIDToString(chestID) },
                { "InstantOpen", instantOpen },
                { "FreeChest", freeChest },
                { "SkullChest", skullChest },
                { "FirstUpdate", firstUpdate }
            });
        }

        /// <summary>
        /// Opens the chest of a slot on the server (cloud script "OpenChest"), which empties the
        /// slot; unlocked tells that its unlock time is over (rather than skipped).
        /// </summary>
        public void OpenChest(ChestSlotID slotID, bool unlocked)
        {
            ExecuteCloudScript("OpenChest", new Dictionary<string, object>
            {
                { "SlotId", slotID.ToString() },
                { "Unlocked", unlocked }
            });
        }

        /// <summary>
        /// Pays the diamonds to skip the unlock time of a slot's chest (cloud script
        /// "SkipSlotChest"); the answer names the slot to open.
        /// </summary>
        public void SkipSlotChest(ChestSlotID slotID, int diamondPrice)
        {
            ExecuteCloudScript("SkipSlotChest", new Dictionary<string, object>
            {
                { "SlotId", slotID.ToString() },
                { "Price", diamondPrice }
            });
        }

        /// <summary>
        /// Asks the server for the player's daily reward state (cloud script "InitializeDailyReward").
        /// </summary>
        public void InitializeDailyReward()
        {
            ExecuteCloudScript("InitializeDailyReward", null);
        }

        /// <summary>
        /// Tells the server that the day's reward was claimed (cloud script "ClaimDailyReward"), with
        /// the day to claim next and the seconds until it can be claimed.
        /// </summary>
        public void ClaimDailyReward(int day, bool doubled, double secondsToNextReward)
        {
            ExecuteCloudScript("ClaimDailyReward", new Dictionary<string, object>
            {
                { "Day", day },
                { "NextDay", GlobalData.ApplicationData.DailyRewardIndex },
                { "Doubled", doubled },
                { "NextRewardSeconds", (long) secondsToNextReward }
            });
        }

        /// <summary>
        /// Applies the server's daily reward state: the day to claim next ("DailyRewardIndex"), the
        /// seconds until it can be claimed ("NextRewardSeconds", 0 when it can be now) and whether
        /// it is a chest ("IsChest"); the daily rewards window then opens by itself when it may.
        /// </summary>
        public void ParseDailyRewardData(JsonObject data)
        {
            object index, seconds, isChest;
            var daily = Game.DailyRewardsMgr;
            if (data.TryGetValue("DailyRewardIndex", out index))
            {
                GlobalData.ApplicationData.DailyRewardIndex = Convert.ToInt32(index);
                GlobalData.ApplicationDS.Save();
            }

            daily.CurrentRewardIsChest = data.TryGetValue("IsChest", out isChest) && Convert.ToBoolean(isChest);
            if (data.TryGetValue("NextRewardSeconds", out seconds) && Convert.ToDouble(seconds) > 0)
            {
                daily.DailyTimer.StartTimer(Convert.ToDouble(seconds));
            }
            else
            {
                daily.DailyTimer.ExpireTimer();
            }

            daily.OnClaimStateChangeSignal.Dispatch(daily.Claimable);
            daily.AutoOpenWindow();
        }
    }
}
