using System;
using System.Collections.Generic;
using DorlaVia.Saving;
using strange.extensions.signal.impl;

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

        /// <summary>
        /// The offers' counters of the current period: videos watched for a card offer (and the
        /// most allowed), the free common and rare cards taken, videos watched for a single offer.
        /// </summary>
        public int UsedVideoAdCardOffer;
        public int MaxUseVideoAdCardOffer;
        public bool FreeCardGot;
        public bool FreeRareCardGot;
        public int SingleOfferVideosUsed;

        public bool MusicEnabled;
        public bool SoundEnabled;

        [NonSerialized]
        private Signal<string> _signalOnControlTypeChange;

        private string _controlType;

        /// <summary>
        /// Dispatched with the new control type each time it changes.
        /// </summary>
        public Signal<string> SignalOnControlTypeChange
        {
            get { return _signalOnControlTypeChange ?? (_signalOnControlTypeChange = new Signal<string>()); }
        }

        /// <summary>
        /// The ID of the on-screen controls layout the player chose.
        /// </summary>
        public string ControlType
        {
            get { return _controlType; }
            set
            {
                if (_controlType != value)
                {
                    _controlType = value;
                    SignalOnControlTypeChange.Dispatch(value);
                }
            }
        }

        public override void WriteDefaults()
        {
            AppOpenCount = 0;
            SpecialOfferLastShown = 0;
            BoughtOffersList = new List<string>();
            LastOfferBoughtDT = string.Empty;
            CoinsMultiplier = 1;
            MusicEnabled = true;
            SoundEnabled = true;
            ControlType = "Default";
        }
    }
}
