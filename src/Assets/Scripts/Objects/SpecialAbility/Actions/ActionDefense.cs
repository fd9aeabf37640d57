/*
 * Adds _ActualValue to the caster's own Armor. Apply finds the caster's controller and plays the
 * self-cast effect, and ApplyAfterCast adds the armor and drops the stored reference.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionDefense : ActionActiveAbility {

		MatchCardController _self;

		public ActionDefense(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				_self = parentAbility.Player.Controller;
				// Without a controller nothing is cast, and Apply returns false.
				if(!!_self) {
					UseCastSelf();
					return base.Apply();
				}
				else {
					Debug.LogError("Not found self, defense");
				}
			}
			return false;
		}

		public override void ApplyAfterCast() {
			_self.AddStats(StatsType.Armor, _ActualValue);
			_self = null;
		}
	}
}
