/*
 * Active ability that damages one random opponent and heals one random harmed ally by the same
 * amount, the ability's actual value. Apply chooses and stores both targets, starts both cast
 * effects and defers to the base Apply. ApplyAfterCast then uses the stored pair and clears it.
 */
using Assets.Scripts.Graphic.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionSacrfice : ActionActiveAbility
    {
        private MatchCardController _targetFriend;
        private MatchCardController _targetEnemy;

        public ActionSacrfice(SpecialAbility parentAbility, LeveledCards.CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            _targetEnemy = parentAbility.OpponentTeam.GetRandomMatchStatsCard();

            _targetFriend = null;
            // Only harmed allies qualify, so with none the ability fails before any effect plays.
            // With several, Random.Range on ints excludes the upper bound, so the index stays
            // within the array.
            var friendlyCards = parentAbility.PlayerTeam.GetAllHarmedCard();
            if (friendlyCards.Length > 0)
            {
                if (friendlyCards.Length > 1)
                {
                    var index = UnityEngine.Random.Range(0, friendlyCards.Length);
                    _targetFriend = friendlyCards[index];
                }
                else
                {
                    _targetFriend = friendlyCards[0];
                }
            }

            // Both targets are required. Missing either one returns false without reaching
            // base.Apply.
            if (_targetEnemy == null || _targetFriend == null)
            {
                return false;
            }

            UseCastEnemyEffect(_targetEnemy, true);
            UseCastFriendlyEffect(_targetFriend, false);

            return base.Apply();
        }

        public override void ApplyAfterCast()
        {
            // Both fields must still hold the targets chosen by the last successful Apply.
            _targetEnemy.TakeDamage(_ActualValue, null, false);
            _targetFriend.TakeHeal(_ActualValue);

            // Clearing the pair makes the next cast pick fresh targets.
            _targetFriend = null;
            _targetEnemy = null;
        }
    }
}
