/*
 * Each time the component is enabled, it activates every object in DisabledObjectsOnExternal and
 * deactivates every object in EnabledObjectsOnExternal. An unassigned array is skipped, but a null
 * entry inside either array stops its loop with an exception.
 */
using UnityEngine;

namespace Assets.Scripts.WebGL
{
    public class MiniPlayDisablerWhenExternal : MonoBehaviour
    {
        public GameObject[] DisabledObjectsOnExternal;
        public GameObject[] EnabledObjectsOnExternal;

        void OnEnable()
        {
            if (DisabledObjectsOnExternal != null)
            {
                for (int i = 0; i < DisabledObjectsOnExternal.Length; i++)
                {
                    DisabledObjectsOnExternal[i].SetActive(true);
                }
            }

            if (EnabledObjectsOnExternal != null)
            {
                for (int i = 0; i < EnabledObjectsOnExternal.Length; i++)
                {
                    EnabledObjectsOnExternal[i].SetActive(false);
                }
            }
        }
    }
}
