/*
 * Routes card combat events to visuals. Poison, cure, damage and heal amounts go to their
 * ValueAnimDisplay children, while ability use and taunt break fire Animator triggers. A stat
 * change picks the increase or decrease panel, fills it with the stat's sprite and the size of the
 * change, then fires the matching trigger.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{
    using Assets.Scripts.UI;

    public class CardEffectDisplay : MonoBehaviour
    {

	    public ValueAnimDisplay Health;
	    public ValueAnimDisplay Damage;
	    public ValueAnimDisplay Poison;
	    public ValueAnimDisplay PoisonCure;

        public ValueDisplayWithSprite IncreaseStat;
        public ValueDisplayWithSprite DecreaseStat;
        /// <summary>
        /// The Animator must define the AbilityUse, TauntBreak, Increase and Decrease triggers.
        /// </summary>
        public Animator effects;

        public void ShowPoison(int damage)
        {
            Poison.ShowValue(damage);
        }

        public void ShowPoisonCure(int damage)
        {
            PoisonCure.ShowValue(damage);
           
        }

        public void ShowDamage(int damage)
        {
            Damage.ShowValue(damage);
        }
        
	    public void ShowHeal(int heal)
	    {
            Health.ShowValue(heal);
	    }

        public void ShowUseAbility()
        {
            effects.SetTrigger("AbilityUse");
        }

        public void ShowTauntBreak()
        {
            effects.SetTrigger("TauntBreak");
        }

        internal void ShowChangeStat(StatsType stats, int value)
        {
            
            // A change of zero shows nothing; -3 shows 3 on DecreaseStat and fires Decrease.
            if (value > 0)
            {
                IncreaseStat.UpdateSpriteAndText(Mathf.Abs(value),Singleton<LeveledCardPresets>.Instance.GetStatSprite(stats));
                effects.SetTrigger("Increase");
            }
            if (value < 0)
            {
                DecreaseStat.UpdateSpriteAndText(Mathf.Abs(value), Singleton<LeveledCardPresets>.Instance.GetStatSprite(stats));
                effects.SetTrigger("Decrease");
            }
        }
    }
}
