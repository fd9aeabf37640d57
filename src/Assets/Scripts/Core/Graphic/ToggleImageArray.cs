using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// A row of toggle images (stars, for example) that a subclass sets.
    /// </summary>
    public class ToggleImageArray : MonoBehaviour
    {
        public ToggleImage[] ToggleDisplays;
    }
}
