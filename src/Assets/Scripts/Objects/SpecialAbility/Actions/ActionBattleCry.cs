/*
 * Raises the Damage stat of one random card of the caster's team by _ActualValue. Apply picks the
 * card and plays the effect, and ApplyAfterCast adds the bonus and forgets the card.
 */
using UnityEngine;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	public class ActionBattleCry : ActionActiveAbility {

		MatchCardController card;
		public ActionBattleCry(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
		}

		public override bool Apply() {
			if(parentAbility != null) {
				this.card = parentAbility.PlayerTeam.GetRandomMatchStatsCard();
				UseCastFriendlyEffect(card, true);
				return base.Apply();
			}
			else {
				return false;
			}
		}

		public override void ApplyAfterCast() {
			card.AddStats(StatsType.Damage, _ActualValue);
			this.card = null;
		}
	}
}
