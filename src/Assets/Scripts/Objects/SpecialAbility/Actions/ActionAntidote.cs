/*
 * Clears all poison from one poisoned card of the caster's team, picked at random when several are
 * poisoned. Apply chooses the target, and ApplyAfterCast removes the poison.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionAntidote : ActionActiveAbility {

		private MatchCardController _target;
		public ActionAntidote(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}
		public override bool Apply() {
			if(parentAbility != null) {
				MatchCardController[] cards = parentAbility.PlayerTeam.GetAllPoisonedCard();
				if(cards.Length > 0) {
					if(cards.Length == 1) {
						_target = cards[0];
					}
					else {
						// The upper bound of the integer Random.Range is exclusive, so every index
						// it returns is valid.
						int index = UnityEngine.Random.Range(0, cards.Length);
						_target = cards[index];
					}
					UseCastFriendlyEffect(_target, true);
					return base.Apply();
				}
			}
			return false;
		}

		public override void ApplyAfterCast() {
			// Adding the negated current Poison brings it to zero, e.g. Poison 4 gets -4.
			_target.AddStats(StatsType.Poison, -1 * _target.MatchCard.Poison);
			_target = null;
		}
	}
}
