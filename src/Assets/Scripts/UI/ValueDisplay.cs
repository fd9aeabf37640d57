/*
 * Writes an integer into a text field, with an optional prefix before it; the subclass also swaps
 * an image's sprite alongside the number.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI {
	public class ValueDisplay : MonoBehaviour {
		public TextMeshProUGUI AmountText;
		public string prefix;

		public void UpdateAmountText(int amount) {
			if (string.IsNullOrEmpty(prefix)) {
				AmountText.text = amount.ToString();
			} else {
				AmountText.text = prefix + amount.ToString();
			}
		}
	}

	public class ValueDisplayWithSprite : ValueDisplay {
		public Image Image;

		public void UpdateSprite(Sprite sprite) {
			// If the image or the sprite is missing, the previous sprite stays.
			if (Image && sprite) {
				Image.sprite = sprite;
			}	
		}

		public void UpdateSpriteAndText(int amount, Sprite sprite) {
			UpdateAmountText(amount);
			UpdateSprite(sprite);
		}
	}
}
