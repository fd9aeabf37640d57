/*
 * Heals the caster by _ActualValue, and is only cast while its health is below its maximum.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionFirstAid : ActionActiveAbility {
		MatchCardController _self;
		public ActionFirstAid(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			_self = parentAbility.Player.Controller;
			if(!!_self) {
				// At full health Apply returns false without playing any effect.
				if(_self.MatchCard.Health < _self.MatchCard.MaxHealth) {
					UseCastSelf();
					return base.Apply();
				}
			}
			else {
				Debug.LogError("Not found self if heal");
			}
			return false;
		}

		public override void ApplyAfterCast() {
			_self.TakeHeal(_ActualValue);
			_self = null;
		}

		public override float GetQualityRatingHealth() {
			// E.g. value 12 with cooldown 2 rates 12 / 3 = 4; the float cast avoids integer
			// division.
			return _ActualValue / ((float)Cooldown + 1);
		}
	}
}
