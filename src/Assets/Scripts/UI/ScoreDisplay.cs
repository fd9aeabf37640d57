/*
 * Holds inspector references to two score text fields and two player head images, with no behavior
 * of its own.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class ScoreDisplay : MonoBehaviour
	{
		public TextMeshProUGUI Score1Field;
		public TextMeshProUGUI Score2Field;

		public Image Player1HeadImage;
		public Image Player2HeadImage;
	}
}
