using System;
using Assets.Scripts.Playfab.Data;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// One chest slot and the chest in it; Undefined is an empty slot.
    /// </summary>
    [Serializable]
    public class Truhla
    {
        public ChestSlotID SlotID;
        public ChestID ChestID;
    }
}
