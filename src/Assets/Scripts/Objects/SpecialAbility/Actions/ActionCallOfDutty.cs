/*
 * When the caster is about to die, one random card of its team gets DefensePriority 1 and its view
 * is refreshed, with a friendly cast effect. Listeners must be registered for this to trigger.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
	/// <summary>
	/// Призыв к долгу одного персонажа (PK)
	/// </summary>
	public class ActionCallOfDutty : AAction {
		public ActionCallOfDutty(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel) {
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
			var card = parentAbility.PlayerTeam.GetRandomMatchStatsCard(parentAbility.Player);
			// If no card is found there is nothing to change, so Apply reports false.
			if(card == null) {
				return false;
			}
			card.MatchCard.DefensePriority = 1;
			card.UpdateView();
			UseCastFriendlyEffect(card, true);
			return true;
		}
	}
}
