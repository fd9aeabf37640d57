/*
 * Passive ability that fires once after the caster takes damage and drops below a percentage of
 * its maximum health, adding the same bonus to its Armor and Damage. The per-level bonus and
 * percent arrays come from JSON in ParseData. The constructor picks the entries for the ability
 * level, and GetDescParam turns them into description text that marks the change to the next
 * level.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionBerserker : AAction {

		protected int _actualPercent = 0;
		protected int _actualValue = 0;
		protected int[] _levelsValue;
		protected int[] _percentValue;
		protected int _abilityLevel;

		bool _used;

		public ActionBerserker(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
			// The ability level counts from the player level at which the ability becomes
			// available, so it can be negative; lookups clamp it into the array range.
			_abilityLevel = (playerLevel - parentAbility.InfoAbility.AviableFromlevel);
			// When an array is null or empty, the matching value keeps its initial 0.
			if(_levelsValue != null && _levelsValue.Length > 0) {
				var clampLevel = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
				_actualValue = _levelsValue[clampLevel];
			}

			if(_percentValue != null && _percentValue.Length > 0) {
				var clampLevel = Mathf.Clamp(_abilityLevel, 0, _percentValue.Length - 1);
				_actualPercent = _percentValue[clampLevel];
			}
		}

		public override void RegisterListeners() {
			parentAbility.Player.SignalAfterTakeDamage.AddListener(Event);
		}

		public override void UnregisterListeners() {
			parentAbility.Player.SignalAfterTakeDamage.RemoveListener(Event);
		}

		public void Event(int attack) {
			// E.g. MaxHealth 200 and percent 30 give a threshold of 60. A hit that leaves Health
			// at 50 triggers it, but Health 0 does not, and _used stops any second trigger.
			if(!_used && (parentAbility.Player.MaxHealth * (_actualPercent / 100f)) > parentAbility.Player.Health && parentAbility.Player.Health > 0) {
				this.Apply();
			}
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			var self = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
			if(!!self) {
				self.Effect.ShowUseAbility();

				self.AddStats(StatsType.Armor, this._actualValue, false);
				self.AddStats(StatsType.Damage, this._actualValue, false);
				_used = true;
				return true;
			}
			else {
				Debug.LogError("Not found self, berserker");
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
			if(json.ContainsKey("Percent")) {
				var jsonPercents = json["Percent"] as JsonArray;
				if(jsonPercents != null) {
					_percentValue = jsonPercents.ConvertAll<int>(Convert.ToInt32).ToArray();
				}
			}
		}

		public override DescParamText GetDescParam(int level, bool isLevelUp) {
			var clampLevel = Mathf.Clamp(_abilityLevel, 0, _levelsValue.Length - 1);
			// For a negative level the level-up step is skipped, so the indexing by _abilityLevel
			// below never uses a negative index.
			if(_abilityLevel < 0) {
				isLevelUp = false;
			}
			var abilityValue = _levelsValue[clampLevel].ToString();
			var abilityPercent = _actualPercent.ToString() + "%";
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
				//Percent
				if(_percentValue.Length > _abilityLevel + 1) {
					var offset = _percentValue[_abilityLevel + 1] - _percentValue[_abilityLevel];
					if(offset > 0) {
						abilityPercent = string.Format("{0} <color=#bada55>+{1}</color>", abilityPercent, offset);
					}
					if(offset < 0) {
						abilityPercent = string.Format("{0} <color=#bada55>-{1}</color>", abilityPercent, Mathf.Abs(offset));
					}
				}
			}
			// The value string fills both of the first two slots, and the percent fills the third.
			return new DescParamText(abilityValue, abilityValue, abilityPercent, string.Empty, string.Empty);
		}

	}
}
