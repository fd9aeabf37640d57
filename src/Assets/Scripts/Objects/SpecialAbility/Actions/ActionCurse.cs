/*
 * Lowers the Damage stat of every card GetAllAffected returns on the opposing team by
 * _ActualValue. Apply stores the targets and shows an enemy cast effect on each, the first with
 * the static camera. ApplyAfterCast applies the penalty and clears the list.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionCurse : ActionActiveAbility {

		MatchCardController[] _targets;

		public ActionCurse(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				_targets = this.parentAbility.OpponentTeam.GetAllAffected(null);
				if(_targets.Length > 0) {
					bool staticCam = true;
					for(int i = 0; i < _targets.Length; i++) {
						UseCastEnemyEffect(_targets[i], staticCam);
						staticCam = false;
					}
					return base.Apply();
				}
			}
			return false;
		}

		public override void ApplyAfterCast() {
			for(int i = 0; i < _targets.Length; i++) {
				_targets[i].AddStats(StatsType.Damage, -1 * _ActualValue);
			}
			_targets = null;

		}
	}
}
