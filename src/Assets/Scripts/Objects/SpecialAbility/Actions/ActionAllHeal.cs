/*
 * Heals every harmed card of the caster's team. Apply collects the harmed cards, plays the
 * friendly cast effect and hands off to the base class, and ApplyAfterCast later heals each stored
 * card by _ActualValue.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	/// <summary>
	/// Действие лечения у всей команды
	/// </summary>
	public class ActionAllHeal : ActionActiveAbility {

		MatchCardController[] cards;
		public ActionAllHeal(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				this.cards = parentAbility.PlayerTeam.GetAllHarmedCard();
				if(cards.Length > 0) {
					bool staticCam = true;
					for(int i = 0; i < cards.Length; i++) {
						// The caster gets no cast effect of its own unless it is the only harmed
						// card, though ApplyAfterCast still heals it.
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
			if(cards != null) {
				for(int i = 0; i < cards.Length; i++) {
					cards[i].TakeHeal(_ActualValue);
				}
			}

		}

		public override float GetQualityRatingHealth() {
			// E.g. value 10 and cooldown 3 give 3.2 * 10 / 4 = 8.
			return 1.6f * 2 * _ActualValue / (Cooldown + 1);
		}
	}
}
