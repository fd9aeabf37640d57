/*
 * Active ability that lowers one random opponent's Initiative by the ability's actual value. Apply
 * stores the target and starts the enemy cast effect, or returns false if none is found.
 * ApplyAfterCast adds the negated value and clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionSpeedDown : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionSpeedDown(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            _target = parentAbility.OpponentTeam.GetRandomMatchStatsCard();

            if (_target)
            {
                UseCastEnemyEffect(_target,true);
                return base.Apply();
            }

            return false;
        }

        public override void ApplyAfterCast()
        {
            // Example: an actual value of 3 becomes AddStats(Initiative, -3).
            _target.AddStats(StatsType.Initiative, -1 * _ActualValue, true);
            _target = null;
        }
    }
}
