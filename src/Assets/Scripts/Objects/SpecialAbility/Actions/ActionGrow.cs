/*
 * Raises the caster's own Damage stat by _ActualValue. Apply looks up the caster's controller on
 * its team and plays the friendly effect, and ApplyAfterCast adds the bonus.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionGrow : ActionActiveAbility {

		MatchCardController _target;

		public ActionGrow(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			_target = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
			// If the caster's controller is not found, an error is logged and Apply returns false.
			if(!!_target) {
				UseCastFriendlyEffect(_target, true);
				return base.Apply();
			}
			else {
				Debug.LogError("Not found self, grow");
			}
			return false;
		}

		public override void ApplyAfterCast() {
			_target.AddStats(StatsType.Damage, _ActualValue);
			_target = null;
		}
	}
}
