/*
 * Shows a country's flag by loading the sprite at the Resources path "Flags/Flag_" plus the given
 * country string; if no sprite is found, it writes that string into the text field instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    public class FlagDisplayMember : MonoBehaviour
    {
        public Image FlagImage = null;
        public TextMeshProUGUI FlagText;

        public void SetFlag(string country)
        {
            // Resources.Load returns null when no sprite exists at the path, which selects the
            // text fallback below.
            var flagSprite = Resources.Load<Sprite>("Flags/Flag_" + country);
                
            if (flagSprite != null) {
                if (FlagImage) {
                    FlagImage.sprite = flagSprite;
                }
            }
            else {
                // If sprite not found, show the country code instead of the flag
                if (FlagText) {
                    FlagText.text = country;
                }
            }
        }
    }
}
