using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    /// <summary>
    /// The saved state of a season, as its season reads it.
    /// </summary>
    public interface ISeasonSO
    {
        ASeasonMatchSO AddMatch();

        int NumOfUnlockedStars();
    }
}
