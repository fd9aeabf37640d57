using UnityEngine;

namespace Assets.Scripts.Data.ConditionalReward
{
    /// <summary>
    /// A reward asset: the currencies and cards it gives (a match reward, a season reward, a chest).
    /// </summary>
    public class MultiReward : ScriptableObject
    {
        public ConditionalRewardLevel3 ConditionalReward = new ConditionalRewardLevel3();
    }
}
