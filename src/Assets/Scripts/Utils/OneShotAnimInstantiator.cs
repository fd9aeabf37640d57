using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Plays an effect once (coins flying after a reward): a copy of the prefab that removes itself
    /// after its lifetime.
    /// </summary>
    public class OneShotAnimInstantiator : MonoBehaviour
    {
        public GameObject AnimPrefab;
        public float LifeTime = 2f;

        public void CreateOneShotAnim()
        {
            GameObject anim = Instantiate(AnimPrefab, transform);
            anim.SetActive(true);
            Destroy(anim, LifeTime);
        }
    }
}
