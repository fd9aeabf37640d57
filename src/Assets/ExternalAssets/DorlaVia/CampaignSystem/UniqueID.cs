using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem
{
    /// <summary>
    /// The ID under which a season or a match is found and its state is saved.
    /// </summary>
    [Serializable]
    public class UniqueID
    {
        public string Value;
    }
}
