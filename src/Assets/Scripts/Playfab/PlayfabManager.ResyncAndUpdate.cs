using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        /// <summary>
        /// Why the local data had to be synced with the server again.
        /// </summary>
        public enum DataResyncContext
        {
            FreeCardsCountMismatch
        }

        private readonly Signal _signalOnDataSyncDone = new Signal();

        /// <summary>
        /// Dispatched when ResyncData has loaded the player's data again.
        /// </summary>
        public Signal SignalOnDataSyncDone
        {
            get { return _signalOnDataSyncDone; }
        }

        /// <summary>
        /// Tells the server why the data is resynced (cloud script "ReportDataResync").
        /// </summary>
        public void ReportDataResync(DataResyncContext context)
        {
            ExecuteCloudScript("ReportDataResync", new Dictionary<string, object> { { "Context", context.ToString() } });
        }

        /// <summary>
        /// Asks the server for the reward for updating the app (cloud script
        /// "RequestAppUpdateReward").
        /// </summary>
        public void RequestAppUpdateReward()
        {
            ExecuteCloudScript("RequestAppUpdateReward", null);
        }
    }
}
