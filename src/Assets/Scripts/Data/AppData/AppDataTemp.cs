namespace Assets.Scripts.Data.AppData
{
    /// <summary>
    /// Application data kept for the current run only (GlobalData.ApplicationDataTemporary).
    /// </summary>
    public class AppDataTemp
    {
        /// <summary>
        /// Won matches left before the next interstitial ad.
        /// </summary>
        public int SkipAd;
    }
}
