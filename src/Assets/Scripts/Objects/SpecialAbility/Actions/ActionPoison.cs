/*
 * Adds _ActualValue Poison to the opposing card that GetCardNearOccupiedController finds for the
 * caster's slot index. Apply picks the target and plays the enemy effect, and ApplyAfterCast
 * poisons it and clears the reference.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionPoison : ActionActiveAbility {

		MatchCardController _target;

		public ActionPoison(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			int localIndex = parentAbility.Player.Controller.owner.SlotIndex;
			_target = parentAbility.OpponentTeam.GetCardNearOccupiedController(localIndex, parentAbility.Player).actualTarget;
			// If no card is found, nothing is cast and Apply returns false.
			if(!!_target) {
				UseCastEnemyEffect(_target, true);
				return base.Apply();
			}
			return false;
		}

		public override void ApplyAfterCast() {
			_target.AddStats(StatsType.Poison, _ActualValue);
			_target = null;
		}
	}
}
