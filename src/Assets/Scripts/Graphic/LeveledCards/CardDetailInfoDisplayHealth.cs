using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A match card's health as a number and a bar of health over max health. After the first
    /// setup the bar slides to a new value over BarAnimationTime seconds.
    /// </summary>
    public class CardDetailInfoDisplayHealth : CardDetailInfoDisplay
    {
        public Image Bar;
        public float BarAnimationTime = 0.3f;

        public void SetHealth(int health, int maxHealth, bool firstInit)
        {
            Set(health);
            float fill = maxHealth > 0 ? (float) health / maxHealth : 0f;
            StopAllCoroutines();
            if (firstInit || !gameObject.activeInHierarchy)
            {
                Bar.fillAmount = fill;
            }
            else
            {
                StartCoroutine(AnimateBar(fill));
            }
        }

        private IEnumerator AnimateBar(float fill)
        {
            float start = Bar.fillAmount;
            for (float time = 0f; time < BarAnimationTime; time += Time.deltaTime)
            {
                Bar.fillAmount = Mathf.Lerp(start, fill, time / BarAnimationTime);
                yield return null;
            }
            Bar.fillAmount = fill;
        }
    }
}
