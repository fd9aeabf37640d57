/*
 * Raises OnClickEvent once per press. The first pointer-down raises it and sets IsDown, and
 * further downs are ignored until a pointer-up or exit clears the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Core
{
    public class PointerDownListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        private event System.Action ClickEvent;

        public bool IsDown { get; private set; }

        /// <summary>
        /// Setting it replaces every handler at once.
        /// </summary>
        public System.Action OnClickEvent { get { return ClickEvent; } set { ClickEvent = value; } }

        private void Start()
        {
            IsDown = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!IsDown && ClickEvent != null)
                ClickEvent();

            IsDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            IsDown = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            IsDown = false;
        }
    }
}
