/*
 * Poisons, by _ActualValue, the opposing card that GetCardNearOccupiedController finds for the
 * caster's slot index, plus each card GetSplashAffected returns around it. Apply picks the main
 * target and the splash set before the cast. ApplyAfterCast adds the poison and clears both
 * references.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	/// <summary>
	/// Облако газа - (Отравитель)
	/// </summary>
	public class ActionGassCloud : ActionActiveAbility {
		MatchCardController _mainTarget;
		MatchCardController[] _targets;

		public ActionGassCloud(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			// The caster's own slot index steers which opposing card is chosen as the main target.
			var localIndex = parentAbility.Player.Controller.owner.SlotIndex;
			_mainTarget = parentAbility.OpponentTeam.GetCardNearOccupiedController(localIndex, parentAbility.Player).actualTarget;
			if(!!_mainTarget) {
				_targets = parentAbility.OpponentTeam.GetSplashAffected(_mainTarget);
				UseCastEnemyEffect(_mainTarget, true);
				return base.Apply();
			}
			return false;
		}

		public override void ApplyAfterCast() {
			_mainTarget.AddStats(StatsType.Poison, _ActualValue);

			if(_targets != null) {
				for(int i = 0; i < _targets.Length; i++) {
					_targets[i].AddStats(StatsType.Poison, _ActualValue);
				}
			}
			_mainTarget = null;
			_targets = null;
		}
	}
}
