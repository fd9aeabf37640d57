namespace Assets.Scripts.Data
{
    /// <summary>
    /// The campaign's state for the current run (GlobalData.CampaignGlobalData).
    /// </summary>
    public class CampaignGlobalSO
    {
    }
}
