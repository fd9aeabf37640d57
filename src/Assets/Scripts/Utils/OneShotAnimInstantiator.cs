using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Plays a one-shot animation (a coin burst, say) by creating its prefab under this object; the
    /// prefab's animation removes it when it ends.
    /// </summary>
    public class OneShotAnimInstantiator : MonoBehaviour
    {
        public GameObject AnimPrefab;

        public GameObject CreateOneShotAnim()
        {
            var anim = Instantiate(AnimPrefab, transform, false);
            anim.SetActive(true);
            return anim;
        }
    }
}
