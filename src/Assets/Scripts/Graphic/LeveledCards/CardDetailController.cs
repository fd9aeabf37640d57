using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// The card and its stats in the upgrade window. When stats of the next level are given, the
    /// gain of each stat is shown next to it.
    /// </summary>
    public class CardDetailController : MonoBehaviour
    {
        public CardController DisplayedCard;
        public TextMeshProUGUI LevelText;
        public GameObject MaxLevelObject;

        [Space(5f)]
        public CardDetailInfoDisplay Health;
        public CardDetailInfoDisplay Attack;
        public CardDetailInfoDisplay Armor;
        public CardDetailInfoDisplay Initiative;

        [Space(5f)]
        public TextMeshProUGUI HealthGain;
        public TextMeshProUGUI AttackGain;
        public TextMeshProUGUI ArmorGain;
        public TextMeshProUGUI InitiativeGain;

        [Space(5f)]
        public Animator UpgradeAnimator;
        public float UpgradeAnimationLength = 1f;

        public bool MaxLevel
        {
            set
            {
                if (MaxLevelObject != null)
                {
                    MaxLevelObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// next is null when the card can not be upgraded from this window; the gains are hidden
        /// then.
        /// </summary>
        public void DisplayCard(CardID cardID, CardUpgradeConstants.LevelStats current, CardUpgradeConstants.LevelStats next,
            int level, UpgradeCardController.UpgradeCardInfoWrapper info)
        {
            if (DisplayedCard != null)
            {
                if (info != null && info.IsOpponentCard)
                {
                    DisplayedCard.SetAsOpponentCard(level);
                }
                DisplayedCard.LinkCard(cardID);
            }

            if (LevelText != null)
            {
                LevelText.text = level.ToString();
            }

            SetStat(Health, HealthGain, current.Health, next != null ? next.Health - current.Health : 0, next != null);
            SetStat(Attack, AttackGain, current.Damage, next != null ? next.Damage - current.Damage : 0, next != null);
            SetStat(Armor, ArmorGain, current.Armor, next != null ? next.Armor - current.Armor : 0, next != null);
            SetStat(Initiative, InitiativeGain, current.Initiative, next != null ? next.Initiative - current.Initiative : 0, next != null);
        }

        /// <summary>
        /// Plays the end of the upgrade and returns how long it runs, in seconds.
        /// </summary>
        public float PlayUpgradeEndAnimation()
        {
            if (UpgradeAnimator != null)
            {
                UpgradeAnimator.SetTrigger("Upgrade");
            }
            return UpgradeAnimationLength;
        }

        private static void SetStat(CardDetailInfoDisplay display, TextMeshProUGUI gainText, int value, int gain, bool showGain)
        {
            if (display != null)
            {
                display.Set(value);
            }
            if (gainText != null)
            {
                gainText.gameObject.SetActive(showGain);
                gainText.text = "+" + gain;
            }
        }
    }
}
