using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Unlockables.Achievements
{
    /// <summary>
    /// Holds the game's achievement groups and unlocks each achievement once all its enabled
    /// requirements are met. A check reports the progress of every locked achievement, each unlock,
    /// and each group when it has been checked.
    /// </summary>
    public class AchievementsManager : MonoBehaviour
    {
        public List<AchievementGroup> Groups = new List<AchievementGroup>();

        public readonly List<IAchievement> UnlockedAchievements = new List<IAchievement>();
        public readonly Signal<IAchievement> OnAchievementUnlockedSignal = new Signal<IAchievement>();
        public readonly Signal<IAchievement> OnAchievementProgressCheckSignal = new Signal<IAchievement>();
        public readonly Signal<AchievementGroup> OnAchievementCheckedSignal = new Signal<AchievementGroup>();

        public void DoOnLevelEndAchievementsCheck()
        {
            foreach (var group in Groups)
            {
                foreach (var achievement in group.Achievements)
                {
                    if (UnlockedAchievements.Contains(achievement))
                        continue;

                    OnAchievementProgressCheckSignal.Dispatch(achievement);
                    bool unlocked = true;
                    foreach (var requirement in achievement.Requirements)
                    {
                        if (requirement.Enabled && !requirement.Unlocked)
                            unlocked = false;
                    }
                    if (unlocked)
                    {
                        UnlockedAchievements.Add(achievement);
                        OnAchievementUnlockedSignal.Dispatch(achievement);
                    }
                }
                OnAchievementCheckedSignal.Dispatch(group);
            }
        }
    }
}
