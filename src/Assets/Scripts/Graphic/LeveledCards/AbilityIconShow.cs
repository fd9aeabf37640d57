/*
 * Shows or hides a card's special-ability icon, taking the sprite from the shared leveled-card
 * presets for that ability's action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class AbilityIconShow : MonoBehaviour
    {
        public Image Icon;

        public void Show(Objects.LeveledCards.Card card)
        {
            Objects.SpecialAbility.SpecialAbilityInfo specialAbilityInfo = null;
            // Only the last entry survives the loop; with an empty array the info stays null, so
            // the icon is hidden below.
            for (var i = 0; i < card.Definition.SpecialAbilityAction.Length; ++i)
            {
                specialAbilityInfo = card.Definition.SpecialAbilityAction[i];
            }
            
            // If no Icon is assigned, nothing changes.
            if (Icon)
            {
                var sprite = specialAbilityInfo != null
                    ? DorlaVia.Utils.Singleton<Objects.LeveledCards.LeveledCardPresets>.Instance.GetAbilitySprite(specialAbilityInfo.Action)
                    : null;

                // A null sprite deactivates the icon's whole GameObject instead of showing an
                // empty image.
                if (sprite != null)
                {
                    Icon.gameObject.SetActive(true);
                    Icon.sprite = sprite;
                }
                else
                {
                    Icon.gameObject.SetActive(false);
                }
            }
        }
    }
}
