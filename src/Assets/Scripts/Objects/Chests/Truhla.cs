using System;
using Assets.Scripts.Playfab.Data;
using strange.extensions.signal.impl;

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
        public ChestSecondaryID ChestSecondaryID;

        [NonSerialized]
        private Signal<Truhla> _onChangedSignal;

        /// <summary>
        /// A chest put into the slot that the player has not seen yet.
        /// </summary>
        public bool NewFlag { get; set; }

        /// <summary>
        /// Dispatched each time the slot's chest changes.
        /// </summary>
        public Signal<Truhla> OnChangedSignal
        {
            get
            {
                if (_onChangedSignal == null)
                {
                    _onChangedSignal = new Signal<Truhla>();
                }

                return _onChangedSignal;
            }
        }

        /// <summary>
        /// Puts the chest into the slot (Undefined empties it).
        /// </summary>
        public void Set(ChestID chestID)
        {
            ChestID = chestID;
            OnChangedSignal.Dispatch(this);
        }
    }
}
