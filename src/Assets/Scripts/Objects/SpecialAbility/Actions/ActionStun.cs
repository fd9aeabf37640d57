/*
 * Active ability that adds the ability's actual value to the Stun stat of one opponent card. That
 * card is chosen relative to the caster's slot index. Apply finds it through
 * GetCardNearOccupiedController and starts the enemy cast effect. ApplyAfterCast adds the stun and
 * clears the stored target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionStun : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionStun(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            base.Apply();

            if (parentAbility == null)
            {
                return false;
            }

            // The caster's slot is read through Player.Controller.owner, so the caster card needs
            // a controller at this point.
            var slotIndex = parentAbility.Player.Controller.owner.SlotIndex;

            _target = parentAbility.OpponentTeam.GetCardNearOccupiedController(slotIndex,parentAbility.Player).actualTarget;

            if (_target)
            {
                UseCastEnemyEffect(_target,true);
                return base.Apply();
            }

            return false;
        }

        public override void ApplyAfterCast()
        {
            // Here the third AddStats argument is false, while the speed and weakness actions pass
            // true.
            _target.AddStats(StatsType.Stun, _ActualValue,false);
            _target = null;
        }

    }
}
