using DorlaVia.Unlockables.Requirements;

namespace DorlaVia.Unlockables.Achievements
{
    /// <summary>
    /// An achievement: unlocked when its requirements are met. WebID names it on the web portal.
    /// </summary>
    public interface IAchievement
    {
        string WebID { get; }
        ARequirement[] Requirements { get; }
    }
}
