/*
 * Holds server-sent chest slot rewards and applies them to the local chest slots. SetSlotRewards
 * stores the list. AddChestsToSlots then writes each reward's chest into its slot, GetSlotReward
 * finds one by slot and RemoveSlotReward drops entries. ChestsData and ChestSlotReward are
 * serializable containers for that list. The manager also keeps an instant-chests timer, its
 * version and a static timer id string.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using Assets.Scripts.Objects.Chests;
using UnityEngine;
using Debug = DorlaVia.Debug;

namespace Assets.Scripts.Playfab.Data
{
    //инфа о допонительных слотах
    [Serializable]
    public class ChestsData
    {
        public List<ChestSlotReward> SlotRewards;
    }
    
    /// <summary>
    /// описывает награду для слота сундука
    /// </summary>
    [Serializable]
    public class ChestSlotReward
    {
        public ChestID ChestId;
        public ChestSlotID SlotId;
        public int UT;
        public List<ServerSlotReward> Cards;
        public List<ServerSlotReward> Currs;
        public int Gift;

        [Serializable]
        public class ServerSlotReward
        {
            /// <summary>
            /// Identifier and amount for one reward entry in Cards or Currs.
            /// </summary>
            public string ID;
            public int Amount;

            public ServerSlotReward(string id, int amount)
            {
                ID = id;
                Amount = amount;
            }
        }
    }
    
    /// <summary>
    /// синглентон. храним собярты сундуков
    /// </summary>
    public class ChestManager : Singleton<ChestManager>
    {

        public TimerController InstantChestsTimer;
        public uint InstantChestsTimerVersion;

        /// <summary>
        /// Shared list used by every lookup here. It may be null until SetSlotRewards runs, and
        /// each method treats null as nothing to do.
        /// </summary>
        public List<ChestSlotReward> SlotRewards
        {
            get;
            set;
        }

        public void SetSlotRewards(List<ChestSlotReward> rewards)
        {
            // Stores the caller's list itself, not a copy, so RemoveSlotReward also changes the
            // caller's list.
            SlotRewards = rewards;
        }

        /// <summary>
        /// добавляет сундуки в слоты, если сундук уже в слоте или сваплся то не добавляет
        /// пометку нового сундука будет делать сам слот
        /// </summary>
        public void AddChestsToSlots(bool isNewChest = true)
        {
            if (SlotRewards == null || 
                SlotRewards.Count == 0)
            {
                return;
            }

            for (int i = 0;i<SlotRewards.Count;i++)
            {
                ChestSlotReward chestSlotReward = SlotRewards[i];

                Truhla truhla = GlobalData.TruhlyData.GetTruhlaBySlotID(chestSlotReward.SlotId);

                // A slot changes only if it exists and holds a different chest. Example: a slot
                // holding chest A with a reward for A is left alone and keeps its NewFlag. A
                // reward for B sets B and sets NewFlag to isNewChest.
                if (truhla != null &&
                    truhla.ChestID != chestSlotReward.ChestId)
                {
                    truhla.Set(chestSlotReward.ChestId);
                    truhla.NewFlag = isNewChest;
                }
            }
        }

        /// <summary>
        /// Linear scan returning the first reward for the slot. It returns null when none matches
        /// or the list is null.
        /// </summary>
        public ChestSlotReward GetSlotReward(ChestSlotID slotID)
        {
            if (SlotRewards != null)
            {
                for (int i = 0; i < SlotRewards.Count; i++)
                {
                    ChestSlotReward chestSlotReward = SlotRewards[i];

                    if (chestSlotReward.SlotId == slotID)
                    {
                        return chestSlotReward;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes matching entries from the shared list in place. An unknown slot or a null list
        /// leaves everything as it is.
        /// </summary>
        public void RemoveSlotReward(ChestSlotID slotID)
        {
            if (SlotRewards != null)
            {
                for (int i = 0; i < SlotRewards.Count; i++)
                {
                    ChestSlotReward chestSlotReward = SlotRewards[i];

                    if (chestSlotReward.SlotId == slotID)
                    {
                        SlotRewards.RemoveAt(i);
                    }
                }
            }
        }

        public static string InstantChestsTimerID = "instantChestsTimer";
    }
}
