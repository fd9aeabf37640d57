/*
 * Active ability that lowers the Damage stat of one random opponent card by the ability's actual
 * value. Apply stores the target and starts the enemy cast effect, or returns false when there is
 * none. ApplyAfterCast adds the negated value, so 5 becomes -5, and then clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionWeakness : ActionActiveAbility
    {
        private MatchCardController _targetCard;

        public ActionWeakness(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            _targetCard = parentAbility.OpponentTeam.GetRandomMatchStatsCard();

            if (_targetCard)
            {
                UseCastEnemyEffect(_targetCard,true);
                return base.Apply();
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            _targetCard.AddStats(StatsType.Damage, -1 * _ActualValue, true);
            _targetCard = null;
        }
    }
}
