using System;

namespace Assets.Scripts.ObjectModel
{
    /// <summary>
    /// A potion a player can use in a match (AppDataLoaded.Potions).
    /// </summary>
    [Serializable]
    public class PotionDefinition
    {
    }
}
