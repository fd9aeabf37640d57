/*
 * Shows "-N" damage text on an object that EndAnimation hides again.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{

    public class DamageAnimDisplay : MonoBehaviour
    {
        public TextMeshProUGUI Damage;
        
        public Animator anim;

        public void ShowDamage(int damage)
        {
            // Turning the object off and back on restarts its animation, so a new hit replays from
            // the start.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            Damage.text = "-"+damage.ToString();
        }

        public void EndAnimation()
        {
            gameObject.SetActive(false);
        }

        
    }
}
