using System.Collections.Generic;

namespace DorlaVia.Unlockables.Achievements
{
    /// <summary>
    /// Achievements that are checked together.
    /// </summary>
    public class AchievementGroup
    {
        public List<IAchievement> Achievements = new List<IAchievement>();
    }
}
