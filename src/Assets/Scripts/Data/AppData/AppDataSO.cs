using System;
using System.Collections.Generic;
using DorlaVia.Saving;

namespace Assets.Scripts.Data.AppData
{
    /// <summary>
    /// The application's saved data (GlobalData.ApplicationDS).
    /// </summary>
    [Serializable]
    public class AppDataSO : ASaveObject
    {
        public int AppOpenCount;

        /// <summary>
        /// AppOpenCount when a special offer was last shown.
        /// </summary>
        public int SpecialOfferLastShown;

        /// <summary>
        /// IDs of the offers bought, the last bought at the end.
        /// </summary>
        public List<string> BoughtOffersList;

        /// <summary>
        /// UTC time of the last offer bought ("MM/dd/yyyy HH:mm:ss.fff"), empty when none.
        /// </summary>
        public string LastOfferBoughtDT;

        /// <summary>
        /// Factor of the coins won in matches.
        /// </summary>
        public int CoinsMultiplier;

        /// <summary>
        /// The day of the daily rewards to claim next, from 0.
        /// </summary>
        public int DailyRewardIndex;

        public override void WriteDefaults()
        {
            AppOpenCount = 0;
            SpecialOfferLastShown = 0;
            BoughtOffersList = new List<string>();
            LastOfferBoughtDT = string.Empty;
            CoinsMultiplier = 1;
        }
    }
}
