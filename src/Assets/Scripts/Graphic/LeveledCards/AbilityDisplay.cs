using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// One special ability of a card in the upgrade window: the active one (it has an icon) or the
    /// passive one, as Active says. Its description term is "Abilities/&lt;action&gt;Description",
    /// filled with the ability's values at the shown level as PARAM1 to PARAM5.
    /// </summary>
    public class AbilityDisplay : MonoBehaviour
    {
        public bool Active;
        public Image Icon;
        public Localize Name;
        public Localize Description;
        public LocalizationParamsManager DescriptionParams;

        /// <summary>
        /// Hides the display when the card has no ability of this kind. With showNextLevel the
        /// values also carry their gain at the next level.
        /// </summary>
        public void SetUp(Card card, UpgradeCardController window, int level, bool showNextLevel)
        {
            SpecialAbilityInfo info = null;
            if (card.Definition.SpecialAbilityAction != null)
            {
                foreach (SpecialAbilityInfo ability in card.Definition.SpecialAbilityAction)
                {
                    if (ability.Action != SpecialAbilityAction.None && SpecialAbility.IsActiveAbility(ability) == Active)
                    {
                        info = ability;
                        break;
                    }
                }
            }

            gameObject.SetActive(info != null);
            if (info == null)
            {
                return;
            }

            Icon.sprite = Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(info.Action);
            Name.Term = "Abilities/" + info.Action;
            DescParamText values = new SpecialAbility(card.Definition, level, info).GetParamsAction(level, showNextLevel);
            DescriptionParams.SetParameterValue("PARAM1", values.Param1);
            DescriptionParams.SetParameterValue("PARAM2", values.Param2);
            DescriptionParams.SetParameterValue("PARAM3", values.Param3);
            DescriptionParams.SetParameterValue("PARAM4", values.Param4);
            DescriptionParams.SetParameterValue("PARAM5", values.Param5);
            Description.Term = "Abilities/" + info.Action + "Description";
        }
    }
}
