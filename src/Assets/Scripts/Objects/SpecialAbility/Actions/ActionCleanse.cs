/*
 * Reduces the Poison of every poisoned card on the caster's team by _ActualValue. Apply stores the
 * targets and plays the effects, and ApplyAfterCast lowers the poison.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionCleanse : ActionActiveAbility {
		MatchCardController[] _targets;
		public ActionCleanse(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				_targets = parentAbility.PlayerTeam.GetAllPoisonedCard();
				if(_targets.Length > 0) {
					bool staticCam = true;
					for(int i = 0; i < _targets.Length; i++) {
						// The caster gets no cast effect unless it is the only poisoned card. The
						// first effect shown uses the static camera.
						if(_targets[i].MatchCard != parentAbility.Player || _targets.Length == 1) {
							UseCastFriendlyEffect(_targets[i], staticCam);
							staticCam = false;
						}
					}
					return base.Apply();
				}
			}
			return false;
		}

		public override void ApplyAfterCast() {
			if(_targets.Length > 0) {
				base.Apply();
				for(int i = 0; i < _targets.Length; i++) {
					// E.g. Poison 5 with value 3 leaves Poison 2.
					_targets[i].AddStats(StatsType.Poison, -1 * _ActualValue);
				}
			}
		}
	}
}
