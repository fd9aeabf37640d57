using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;

namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// Level settings of a campaign match: the season and match it belongs to, the opponent's name,
    /// the match's star requirements and stars won so far, its level number and energy cost.
    /// </summary>
    public class CampaignLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public string SeasonID { get; set; }
        public string MatchID { get; set; }

        public string OpponentName;
        public MatchStarsPreset MatchStarsPreset;
        public int UnlockedStars;
        public int LevelNumber;
        public int EnergyCost;
    }
}
