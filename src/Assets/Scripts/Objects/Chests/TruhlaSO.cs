using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Saving;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// The saved chest slots (GlobalData.TruhlyDS).
    /// </summary>
    [Serializable]
    public class TruhlaSO : ASaveObject
    {
        public List<Truhla> Truhly;

        /// <summary>
        /// Four empty slots.
        /// </summary>
        public override void WriteDefaults()
        {
            Truhly = new List<Truhla>
            {
                new Truhla { SlotID = ChestSlotID.Slot1, ChestID = ChestID.Undefined },
                new Truhla { SlotID = ChestSlotID.Slot2, ChestID = ChestID.Undefined },
                new Truhla { SlotID = ChestSlotID.Slot3, ChestID = ChestID.Undefined },
                new Truhla { SlotID = ChestSlotID.Slot4, ChestID = ChestID.Undefined }
            };
        }

        /// <summary>
        /// Each change of a slot's chest is saved.
        /// </summary>
        protected internal override void OnInitialized()
        {
            base.OnInitialized();
            foreach (Truhla truhla in Truhly)
            {
                truhla.OnChangedSignal.AddListener(changed => Save());
            }
        }

        /// <summary>
        /// The slot by its number, counted from 1; null for a number with no slot.
        /// </summary>
        public Truhla GetTruhla(int slotIndex)
        {
            return slotIndex >= 1 && slotIndex <= Truhly.Count ? Truhly[slotIndex - 1] : null;
        }

        /// <summary>
        /// The slot of that ID, or null when it is not one of the chest slots.
        /// </summary>
        public Truhla GetTruhlaBySlotID(ChestSlotID slotID)
        {
            return Truhly.Find(truhla => truhla.SlotID == slotID);
        }

        /// <summary>
        /// The number (counted from 1) of the first slot that holds a chest, or 0 when all are
        /// empty.
        /// </summary>
        public int GetIndexOfFirstOccupiedSlot()
        {
            return Truhly.FindIndex(truhla => truhla.ChestID != ChestID.Undefined) + 1;
        }

        /// <summary>
        /// Empties the slot of that number (counted from 1).
        /// </summary>
        public void ClearTruhlu(int slotIndex)
        {
            Truhla truhla = GetTruhla(slotIndex);
            if (truhla != null)
            {
                truhla.NewFlag = false;
                truhla.Set(ChestID.Undefined);
            }
        }

        /// <summary>
        /// The first slot with no chest, or null when every slot holds one.
        /// </summary>
        public Truhla GetFreeSlot()
        {
            return Truhly.Find(truhla => truhla.ChestID == ChestID.Undefined);
        }

        /// <summary>
        /// The ID of the first slot with no chest, or Undefined when every slot holds one.
        /// </summary>
        public ChestSlotID GetFreeChestSlot()
        {
            Truhla free = GetFreeSlot();
            return free != null ? free.SlotID : ChestSlotID.Undefined;
        }
    }
}
