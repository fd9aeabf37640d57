/*
 * Lowers one random enemy card's Damage by _ActualValue and heals the caster by five times that
 * amount, both after the cast effect plays on the enemy.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionNightmare : ActionActiveAbility {
		MatchCardController _cardSelf;
		MatchCardController _cardEnemy;

		public ActionNightmare(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			_cardSelf = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
			_cardEnemy = parentAbility.OpponentTeam.GetRandomMatchStatsCard();
			// Both cards must be found; if either is missing, an error is logged and Apply returns
			// false.
			if(!!_cardSelf && !!_cardEnemy) {
				UseCastEnemyEffect(_cardEnemy, true);
				return base.Apply();
			}
			else {
				Debug.LogError("Not found self, nightmare");
			}
			return false;
		}
		public override void ApplyAfterCast() {
			_cardEnemy.AddStats(StatsType.Damage, -1 * _ActualValue);
			// E.g. value 4 gives the enemy -4 Damage and the caster 20 healing.
			_cardSelf.TakeHeal(_ActualValue * 5);
			_cardSelf = null;
			_cardEnemy = null;
		}
	}
}
