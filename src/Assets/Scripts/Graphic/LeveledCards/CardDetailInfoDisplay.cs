using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// One stat of a card as a number. With HideOnDefault the stat disappears while it shows
    /// DefaultValue, so stats a card does not have (no armor, no spikes) take no room.
    /// </summary>
    public class CardDetailInfoDisplay : MonoBehaviour
    {
        public TextMeshProUGUI ValueText;
        public GameObject Content;
        public int DefaultValue;
        public bool HideOnDefault;

        public void Set(int value)
        {
            Show(value, value.ToString());
        }

        /// <summary>
        /// A yes/no stat, such as ignoring taunt, shown as 1 or 0.
        /// </summary>
        public void Set(bool value)
        {
            Set(value ? 1 : 0);
        }

        public void SetPercent(int value)
        {
            Show(value, value + "%");
        }

        protected void Show(int value, string text)
        {
            if (ValueText != null)
            {
                ValueText.text = text;
            }
            if (HideOnDefault && Content != null)
            {
                Content.SetActive(value != DefaultValue);
            }
        }
    }
}
