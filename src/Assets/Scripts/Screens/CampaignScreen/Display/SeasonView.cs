using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class SeasonView : MonoBehaviour
    {
        public Image Background;

        LayoutElement _layoutElement;
        /// <summary>
        /// Returns the LayoutElement's minimum height, or -1 when there is none. The component is
        /// looked up again on each call until it is found.
        /// </summary>
        public float GetLayoutHeight()
        {
            if (_layoutElement == null)
            {
                _layoutElement = GetComponent<LayoutElement>();
            }
            if (_layoutElement != null)
            {
                return _layoutElement.minHeight;
            }

            return -1;
        }
    }
}
