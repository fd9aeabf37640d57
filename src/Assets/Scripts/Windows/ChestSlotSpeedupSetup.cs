/*
 * Data carriers for speeding up a chest slot's timer: a setup naming the chest, slot, timer and
 * options, a result giving the sped-up index and whether a skip was used, and a chest-plus-price
 * pair for shop chests.
 */
namespace Assets.Scripts.Windows
{
    public class ChestSlotSpeedupResult
    {
        public bool SkipUsed;
        
        /// <summary>
        /// The -1 default is always overwritten, since the only constructor assigns it.
        /// </summary>
        public int SpedupIndex = -1;
        
        public ChestSlotSpeedupResult(int spedupIndex, bool skipUsed = false)
        {
            SpedupIndex = spedupIndex;
            SkipUsed = skipUsed;
        }
    }
    
    [System.Serializable]
    public class ChestSlotSpeedupSetup
    {
        public Assets.Scripts.Objects.Chests.Chest Chest;
        public int SlotIndex;
        public string SlotUniqueID;
        public string TimerID;
        public bool bOpenedFromShop;
        public bool VideoEnabled = true;
        public int SkipTime = 10800;
        
        /// <summary>
        /// Sets five fields only; bOpenedFromShop stays false and SkipTime stays 10800 unless
        /// assigned afterwards.
        /// </summary>
        public ChestSlotSpeedupSetup(Assets.Scripts.Objects.Chests.Chest chest, int slotIndex, string slotUniqueID, string timerID, bool videoEnabled)
        {
            Chest = chest;
            SlotIndex = slotIndex;
            SlotUniqueID = slotUniqueID;
            TimerID = timerID;
            VideoEnabled = videoEnabled;
        }
        
        /// <summary>
        /// Returns a new instance exactly as the constructor builds it.
        /// </summary>
        public static ChestSlotSpeedupSetup GetNew(Assets.Scripts.Objects.Chests.Chest chest, int slotIndex, string slotUniqueID, string timerID, bool videoEnabled)
        {
            return new ChestSlotSpeedupSetup(chest, slotIndex, slotUniqueID, timerID, videoEnabled);
        }
    }
    
    [System.Serializable]
    public class ShopChestSetup
    {
        public Assets.Scripts.Objects.Chests.Chest Chest;
        public Assets.Scripts.Core.Dough.CurrencyAmount PurchasePrice;
    }
}
