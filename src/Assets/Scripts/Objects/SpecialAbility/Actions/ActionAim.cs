using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    /// <summary>
    /// Active ability: an aimed shot. Unlike Shoot's random pick, it aims at the enemy with the
    /// lowest health and deals its value as pure damage.
    /// </summary>
    public class ActionAim : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionAim(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            // GetWeaknessCard needs at least one enemy on the field.
            if (parentAbility == null || parentAbility.OpponentTeam.NumActiveCards() == 0)
            {
                return false;
            }

            _target = parentAbility.OpponentTeam.GetWeaknessCard();
            if (_target)
            {
                UseCastEnemyEffect(_target, true);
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
