/*
 * Passive ability that gives the caster a one-time Damage bonus on the first start of turn it
 * sees, then removes the bonus after the caster's next attack. Two flags carry the state: _charged
 * keeps the bonus from being granted again, and _charge marks a bonus still in place so Apply
 * knows to take it back. The per-level bonus comes from the JSON "Value" array, and GetDescParam
 * renders it with the change to the next level.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using PlayFab.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionCharge : AAction {

		int _level = 1;

		CardID _revive;
		bool _charge;
		bool _charged;

		int _abilityLevel;

		int[] _levelsValue;
		int _ActualValue;

		public ActionCharge(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
			_abilityLevel = (playerLevel - parentAbility.InfoAbility.AviableFromlevel);
			if(_levelsValue != null && _levelsValue.Length > 0) {
				var clampLevel = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
				_ActualValue = _levelsValue[clampLevel];
			}
		}

		public override void RegisterListeners() {
			parentAbility.Player.SignalOnStartTurn.AddListener(ApplyChange);
			parentAbility.Player.SignalAfterAttack.AddListener(CallApply);
		}

		void ApplyChange() {
			// Nothing here resets _charged, so the bonus is granted at most once per instance.
			if(this._charged) {
				return;
			}
			if(parentAbility == null) {
				return;
			}
			var self = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
			if(!!self) {
				self.Effect.ShowUseAbility();

				self.AddStats(StatsType.Damage, this._ActualValue);
				self.DelayStartTurn = true;

				_charge = true;
				_charged = true;
			}
			else {
				Debug.LogError("Not found self, charge");
			}
		}

		public override void UnregisterListeners() {
			parentAbility.Player.SignalAfterAttack.RemoveListener(CallApply);
			parentAbility.Player.SignalOnStartTurn.RemoveListener(ApplyChange);
		}

		private void CallApply() {
			Apply();
		}

		public override bool Apply() {
			// Without a pending bonus, an attack has nothing to undo; this also keeps the bonus
			// from being subtracted twice.
			if(!_charge) {
				return false;
			}
			if(parentAbility == null) {
				return false;
			}
			var self = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
			if(!!self) {
				// Subtracts exactly the amount ApplyChange added, e.g. +5 then -5.
				self.AddStats(StatsType.Damage, -1 * this._ActualValue);

				_charge = false;
				return true;
			}
			else {
				Debug.LogError("Not found self, charge");
				return false;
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
			// E.g. values [3, 5] at level 0 show "3" with a coloured "+2".
			var abilityValue = _levelsValue[clampLevel].ToString();
			if(isLevelUp) {
				//Value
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
