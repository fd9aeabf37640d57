/*
 * Passive ability that, when the caster is about to die, targets the cards GetSplashAffected
 * returns around the caster on its own team and heals each of them by _ActualValue. Apply only
 * stores the targets and plays the effects, and ApplyAfterCast does the healing. The per-level
 * heal comes from the JSON "Value" array, and GetDescParam renders it with the step to the next
 * level.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionHeavenGate : AAction {

		protected int _ActualValue;
		protected int[] _levelsValue;

		protected int _abilityLevel;

		MatchCardController[] _targets;

		public ActionHeavenGate(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
			// The level is counted from AviableFromlevel and may be negative. The lookup clamps it
			// into the array, so a player level below availability reads the first entry.
			_abilityLevel = (playerLevel - parentAbility.InfoAbility.AviableFromlevel);
			// Null or empty values leave _ActualValue at 0.
			if(_levelsValue != null && _levelsValue.Length > 0) {
				var clampLevel = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
				_ActualValue = _levelsValue[clampLevel];
			}
		}

		public override void RegisterListeners() {
			parentAbility.Player.SignalBeforeDie.AddListener(CallApply);
		}

		public override void UnregisterListeners() {
			parentAbility.Player.SignalBeforeDie.RemoveListener(CallApply);
		}

		private void CallApply() {
			Apply();
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			var self = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
			if(!!self) {
				_targets = parentAbility.PlayerTeam.GetSplashAffected(self);
				// Only the first target's effect uses the static camera.
				for(int i = 0; i < _targets.Length; i++) {
					if(i == 0) {
						UseCastFriendlyEffect(_targets[i], true);
					}
					else {
						UseCastFriendlyEffect(_targets[i], false);
					}
				}
				// Success is reported directly rather than through a base Apply step.
				return true;
			}
			else {
				Debug.LogError("Not found self if heaven gate");
				return false;
			}
		}

		public override void ApplyAfterCast() {
			for(int i = 0; i < _targets.Length; i++) {
				_targets[i].TakeHeal(_ActualValue);
			}
		}

		protected override void ParseData(string data) {
			var json = (JsonObject)PlayFab.Json.JsonWrapper.DeserializeObject(data);
			if(json.ContainsKey("Value")) {
				var jsonValues = json["Value"] as JsonArray;
				if(jsonValues != null) {
					_levelsValue = jsonValues.ConvertAll<int>(Convert.ToInt32).ToArray();
				}
			}
		}

		public override DescParamText GetDescParam(int level, bool isLevelUp) {
			var clampLevel = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
			if(_abilityLevel < 0) {
				isLevelUp = false;
			}
			var abilityValue = _levelsValue[clampLevel].ToString();
			if(isLevelUp) {
				// E.g. values [10, 15, 25] at level 2 have no next entry, so only "25" shows; at
				// level 0 the text is "10" with a coloured "+5".
				if(_levelsValue.Length > _abilityLevel + 1) {
					var offset = _levelsValue[_abilityLevel + 1] - _levelsValue[_abilityLevel];
					if(offset > 0) {
						abilityValue = string.Format("{0} <color=#bada55>+{1}</color>", abilityValue, offset);
					}
					if(offset < 0) {
						abilityValue = string.Format("{0} <color=#bada55>-{1}</color>", abilityValue, Mathf.Abs(offset));
					}
				}
			}
			return new DescParamText(abilityValue, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}
}
