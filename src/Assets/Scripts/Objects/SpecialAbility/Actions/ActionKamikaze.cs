/*
 * Passive ability that, when the caster is about to die, damages each card GetAllAffected returns
 * on the opposing team by _ActualValue. Apply stores the targets and plays enemy cast effects, and
 * ApplyAfterCast deals the damage and clears the list. The per-level damage is read from the JSON
 * "Value" array, and GetDescParam describes it with the step to the next level.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionKamikaze : AAction {

		protected int _ActualValue = 0;
		protected int[] _levelsValue;
		protected int _abilityLevel;

		MatchCardController[] _targets;

		public ActionKamikaze(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
			// A negative level, below availability, is clamped to the first array entry, e.g.
			// level -2 reads index 0.
			_abilityLevel = (playerLevel - parentAbility.InfoAbility.AviableFromlevel);
			// Null or empty values leave _ActualValue at its initial 0.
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

		public void CallApply() {
			this.Apply();
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			// Targets are every card GetAllAffected returns on OpponentTeam. Only the first uses the
			// static camera.
			this._targets = this.parentAbility.OpponentTeam.GetAllAffected(null);
			// A null target list is logged as an error, and Apply returns false.
			if(_targets != null) {
				for(int i = 0; i < _targets.Length; i++) {
					if(i == 0) {
						UseCastEnemyEffect(_targets[i], true);
					}
					else {
						UseCastEnemyEffect(_targets[i], false);
					}
				}
				// Success is reported directly, without a base Apply step.
				return true;
			}
			else {
				Debug.LogError("Not found self, kamikaze");
				return false;
			}
		}

		public override void ApplyAfterCast() {
			for(int i = 0; i < _targets.Length; i++) {
				_targets[i].TakeDamage(_ActualValue, null, false);
			}
			_targets = null;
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
			// A negative level disables the level-up text, so no negative index is used below.
			if(_abilityLevel < 0) {
				isLevelUp = false;
			}
			var abilityValue = _levelsValue[clampLevel].ToString();
			if(isLevelUp) {
				if(_levelsValue.Length > _abilityLevel + 1) {
					// E.g. values [20, 30] at level 0 give offset 10 and a coloured "+10".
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
