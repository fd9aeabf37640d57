/*
 * Deals damage to one random enemy card, after the cast, equal to _ActualValue percent of that
 * card's current health.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionCritical : ActionActiveAbility {
		MatchCardController card;
		public ActionCritical(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				card = parentAbility.OpponentTeam.GetRandomMatchStatsCard(null);
				if(!!card) {
					UseCastEnemyEffect(card, true);
					return base.Apply();
				}
			}
			return false;
		}

		public override void ApplyAfterCast() {
			var percent = _ActualValue / 100f;
			var damage = card.MatchCard.Health * percent;
			// E.g. Health 75 at 20 percent deals 15, while Health 7 at 10 percent gives 0.7, which
			// is floored to 0.
			card.TakeDamage(Mathf.FloorToInt(damage), null);
		}
	}
}
