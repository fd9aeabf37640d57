/*
 * Active ability that raises the Initiative of one random card on the player's own team by the
 * ability's actual value. That card can be any ally, not only the caster. Apply stores the target
 * and starts the friendly cast effect, or logs an error and returns false if none is found.
 * ApplyAfterCast adds the value and clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionSpeedUp : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionSpeedUp(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            _target = parentAbility.PlayerTeam.GetRandomMatchStatsCard();

            if (_target)
            {
                UseCastFriendlyEffect(_target,true);

                return base.Apply();
            }
            DorlaVia.Debug.LogError("Not found self, defense");
            return false;
        }

        public override void ApplyAfterCast()
        {
            _target.AddStats(StatsType.Initiative, _ActualValue,true);
            _target = null;
        }
    }
}
