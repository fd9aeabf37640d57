/*
 * Holds a single boolean setting, DisableInWebGL, which defaults to true.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class WebGLDisabler : MonoBehaviour
    {
        public bool DisableInWebGL = true;
    }
}
