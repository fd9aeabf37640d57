/*
 * Writes a prefixed number into a text and, when an Animator and a trigger name are both set,
 * fires that trigger.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{
    public class ValueAnimDisplay : MonoBehaviour
    {
		public TextMeshProUGUI Damage;
        
		public Animator Anim;

		/// <summary>
		/// With prefix "+" and value 5, the text reads "+5".
		/// </summary>
		public string prefix = string.Empty;

        public string Trigger = string.Empty;

        public void ShowValue(int damage)
        {
            Damage.text = prefix + damage.ToString();

		    if (Anim && Trigger != string.Empty)
		    {
                Anim.SetTrigger(Trigger);
		    }

        }
        
    }
}
