/*
 * Heals one harmed card of the caster's team by _ActualValue after the cast effect, choosing at
 * random when several are harmed.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionHeal : ActionActiveAbility {
		MatchCardController _targetCard;

		public ActionHeal(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility == null) {
				return false;
			}
			var harmedCard = parentAbility.PlayerTeam.GetAllHarmedCard();
			// Clearing first means a failed attempt leaves no stale target from an earlier cast.
			_targetCard = null;
			if(harmedCard.Length > 0) {
				if(harmedCard.Length == 1) {
					_targetCard = harmedCard[0];
				}
				else {
					int index = UnityEngine.Random.Range(0, harmedCard.Length);
					_targetCard = harmedCard[index];
				}
				UseCastFriendlyEffect(_targetCard, true);
				return base.Apply();
			}
			else {
				return false;
			}
		}

		public override void ApplyAfterCast() {
			_targetCard.TakeHeal(_ActualValue);
			_targetCard = null;
		}

		public override float GetQualityRatingHealth() {
			// The rating divides the heal by cooldown plus one, e.g. 10 with cooldown 4 gives 2.
			return _ActualValue / ((float)Cooldown + 1);
		}
	}
}
