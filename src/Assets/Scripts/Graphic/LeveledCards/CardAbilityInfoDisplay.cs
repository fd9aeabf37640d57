using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A card's active ability: its icon, and in a match the turns left until it can be cast
    /// again and whether the card will cast it (the player switches that with Button).
    /// </summary>
    public class CardAbilityInfoDisplay : MonoBehaviour
    {
        public Image Icon;
        public Button Button;
        public TextMeshProUGUI CooldownText;
        public Image CooldownBar;
        public GameObject ReadyObject;

        private int _fullCooldownLength;

        public void SetImage(Sprite sprite)
        {
            Icon.sprite = sprite;
        }

        /// <summary>
        /// Outside a match only the icon shows: no cooldown, no ready mark, no tapping.
        /// </summary>
        public void ShowOnly()
        {
            Button.interactable = false;
            CooldownText.gameObject.SetActive(false);
            CooldownBar.fillAmount = 0f;
            ReadyObject.SetActive(false);
        }

        public void SetFullCooldownLength(int length)
        {
            _fullCooldownLength = length;
        }

        /// <summary>
        /// Turns left until the ability is ready; 0 hides the number and empties the bar.
        /// </summary>
        public void SetCooldown(int cooldown)
        {
            Button.interactable = true;
            CooldownText.gameObject.SetActive(cooldown > 0);
            CooldownText.text = cooldown.ToString();
            CooldownBar.fillAmount = _fullCooldownLength > 0 ? (float) cooldown / _fullCooldownLength : 0f;
        }

        /// <summary>
        /// Whether the card casts the ability as soon as it is ready.
        /// </summary>
        public void SetReady(bool ready)
        {
            ReadyObject.SetActive(ready);
        }
    }
}
