using System;

namespace Assets.Scripts.ObjectModel
{
    /// <summary>
    /// A boss of a league (AppDataLoaded.BossesForLeagues).
    /// </summary>
    [Serializable]
    public class BossDefinition
    {
    }
}
