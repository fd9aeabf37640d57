/*
 * Deals _ActualValue damage to one random enemy card and the same damage to each card
 * GetSplashAffected returns around it. Apply picks the targets before the cast, and ApplyAfterCast
 * deals the damage.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionExplosion : ActionActiveAbility {
		MatchCardController _mainTargetCard;
		MatchCardController[] _targetCards;
		public ActionExplosion(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			_mainTargetCard = parentAbility.OpponentTeam.GetRandomMatchStatsCard();
			if(!!_mainTargetCard) {
				UseCastEnemyEffect(_mainTargetCard, true);
				// The splash set is computed when the cast starts, from the board as it is at that
				// moment.
				_targetCards = parentAbility.OpponentTeam.GetSplashAffected(_mainTargetCard);
				return base.Apply();
			}
			return false;
		}

		public override void ApplyAfterCast() {
			_mainTargetCard.TakeDamage(_ActualValue, null);

			for(int i = 0; i < _targetCards.Length; i++) {
				_targetCards[i].TakeDamage(_ActualValue, null);
			}
		}
	}
}
