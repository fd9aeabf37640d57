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
