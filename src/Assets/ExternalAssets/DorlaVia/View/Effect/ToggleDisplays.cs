using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Effect
{
    /// <summary>
    /// Two sets of objects for the two states of a display: OnDisplays show while the state is
    /// set, OffDisplays while it is not.
    /// </summary>
    public class ToggleDisplays : MonoBehaviour
    {
        public GameObject[] OnDisplays;
        public GameObject[] OffDisplays;

        public void SetState(bool state)
        {
            if (OnDisplays != null)
            {
                for (int i = 0; i < OnDisplays.Length; i++)
                {
                    OnDisplays[i].SetActive(state);
                }
            }
            if (OffDisplays != null)
            {
                for (int i = 0; i < OffDisplays.Length; i++)
                {
                    OffDisplays[i].SetActive(!state);
                }
            }
        }
    }
}
