/*
 * Shows a value over a maximum as text such as "3 / 10". Each property setter redraws at once, so
 * setting the two separately can log an error in between; SetValueAndMaximum assigns both fields
 * before a single redraw.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI {
	public class ValueFractionDisplay : MonoBehaviour {
		[SerializeField]
		private TextMeshProUGUI _displayText;

		private int _value;
		public int Value {
			get { return _value; }
			set {
				_value = value;
				UpdateDisplayText();
			}
		}

		private int _maximum;
		public int Maximum {
			get { return _maximum; }
			set {
				_maximum = value;
				UpdateDisplayText();
			}
		}

		public string Delimiter = " / ";

		public void SetValueAndMaximum(int value, int maximum) {
			// A value above the maximum is logged and clamped, so (12, 10) shows "10 / 10".
			if (value > maximum) {
				Debug.LogError("Displayed value is higher than displayed maximum. Clamping.");
				value = maximum;
			}
			_value = value;
			_maximum = maximum;
			UpdateDisplayText();
		}

		private void UpdateDisplayText() {
			if (Value > Maximum) {
				Debug.LogError("Displayed value is higher than displayed maximum. You can use SetValueAndMaximum() to set them at the same time.");
			}
			// A maximum of int.MaxValue is shown as "-", so value 5 gives "5 / -" with the default
			// delimiter.
			_displayText.text = Value + Delimiter + (Maximum != int.MaxValue ? Maximum.ToString() : "-");
		}
	}
}
