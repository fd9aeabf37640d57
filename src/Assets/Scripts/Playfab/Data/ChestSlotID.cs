namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    /// The player's four chest slots: Undefined stands for no slot.
    /// </summary>
    public enum ChestSlotID
    {
        Undefined,
        Slot1,
        Slot2,
        Slot3,
        Slot4
    }
}
