/*
 * Exposes one public Button field for other code to set and read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Loader
{
    public class FinishLoadingButton : MonoBehaviour
    {
        public Button Button;
    }
}
