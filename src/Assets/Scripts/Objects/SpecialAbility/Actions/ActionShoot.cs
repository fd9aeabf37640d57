/*
 * Active ability that damages one random opponent card by the ability's actual value. Apply stores
 * the target and starts the enemy cast effect, or returns false if the opponent team yields none.
 * ApplyAfterCast deals the damage to that stored target and clears it.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionShoot : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionShoot(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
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
            _target.TakeDamage(_ActualValue, null, true);
            _target = null;
        }
    }
}
