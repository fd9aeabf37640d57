namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// The player's four chest slots, and the slots of the free and the skull chest: Undefined
    /// stands for no slot.
    /// </summary>
    public enum ChestSlotID
    {
        Undefined,
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        FreeSlot,
        SkullSlot
    }
}
