/*
 * Adds _ActualValue Armor to every card GetAllAffected returns on the caster's team, after the
 * cast effect has played.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	/// <summary>
	/// Стойка обороны
	/// </summary>
	public class ActionDefenseStand : ActionActiveAbility {
		MatchCardController[] cards;
		public ActionDefenseStand(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				this.cards = parentAbility.PlayerTeam.GetAllAffected(null);
				if(cards.Length > 0) {
					// Only the first effect shown uses the static camera.
					bool staticCam = true;
					for(int i = 0; i < cards.Length; i++) {
						// The caster gets no cast effect of its own unless it is the only card,
						// yet it still receives the armor.
						if(cards[i].MatchCard != parentAbility.Player || cards.Length == 1) {
							UseCastFriendlyEffect(cards[i], staticCam);
							staticCam = false;
						}
					}
					return base.Apply();
				}
			}
			return false;
		}

		public override void ApplyAfterCast() {
			for(int i = 0; i < cards.Length; i++) {
				cards[i].AddStats(StatsType.Armor, _ActualValue);
			}
		}
	}
}
