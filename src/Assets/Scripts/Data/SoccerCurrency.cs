using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.Chests;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// The game's Currency, which also knows the chests.
    /// </summary>
    public class SoccerCurrency : Currency
    {
        public List<Chest> Chests = new List<Chest>();

        /// <summary>
        /// The timer of the coin multiplier bought.
        /// </summary>
        public static string CoinMultiplierTimerID = "CoinMultiplier";

        public static SoccerCurrency SoccerInstance
        {
            get { return Instance as SoccerCurrency; }
        }

        /// <summary>
        /// The chest of that kind and grade, or null when there is none.
        /// </summary>
        public Chest GetChest(ChestID chestID, ChestSecondaryID secondaryID)
        {
            return Chests.Find(c => c.ChestID == chestID && c.SecondaryID == secondaryID);
        }
    }
}
