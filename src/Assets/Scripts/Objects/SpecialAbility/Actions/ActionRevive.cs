/*
 * Makes a card react to its own death. When the owning card raises SignalBeforeDie, the action
 * finds that card's controller on its own team. It puts the configured card into the dying card's
 * slot at the configured level, sets StopDying and shows the ability effect. The replacement card
 * and level come from the JSON parsed in ParseData. The reaction only fires after
 * RegisterListeners has attached CallApply.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;
using Debug = DorlaVia.Debug;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionRevive : AAction
    {
        /// <summary>
        /// Card placed into the slot. It keeps the enum's default value unless the data holds a
        /// string "Card" entry.
        /// </summary>
        private CardID _revive;
        /// <summary>
        /// Level for the replacement card. It stays 1 unless the data holds a whole-number "Level".
        /// </summary>
        private int _level = 1;

        public ActionRevive(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override void RegisterListeners()
        {
            parentAbility.Player.SignalBeforeDie.AddListener(CallApply);
        }

        public override void UnregisterListeners()
        {
            parentAbility.Player.SignalBeforeDie.RemoveListener(CallApply);
        }


        /// <summary>
        /// Void wrapper used as the SignalBeforeDie listener, so the result of Apply is dropped.
        /// Add and remove pass the same method, so removal matches the listener that was added.
        /// </summary>
        public void CallApply()
        {
            Apply();
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            // A missing or destroyed controller is falsy here, so the else branch logs and returns
            // false.
            var playerController = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
            if (playerController)
            {
                playerController.owner.SetSlot(_revive, _level);
                playerController.StopDying = true;
                playerController.Effect.ShowUseAbility();
                return true;
            }
            else
            {
                Debug.LogError("Not found self, revive");
                return false;
            }
        }

        protected override void ParseData(string data)
        {
            // Example: {"Card":"X","Level":3} sets _revive to the CardID named X and _level to 3.
            // A name that is not a CardID member makes Enum.Parse throw. A key with another type
            // is skipped.
            var jsonObject = (PlayFab.Json.JsonObject) PlayFab.Json.JsonWrapper.DeserializeObject(data);
            if (jsonObject.ContainsKey("Card"))
            {
                if (jsonObject["Card"] is string)
                {
                    _revive = (CardID)System.Enum.Parse(typeof(CardID), (string)jsonObject["Card"]);
                }
            }

            if (jsonObject.ContainsKey("Level"))
            {
                // JSON integers may arrive as int or long, so both are accepted. A long beyond int
                // range makes Convert.ToInt32 throw, and a fractional value is ignored.
                if (jsonObject["Level"] is int || jsonObject["Level"] is long)
                {
                    _level = System.Convert.ToInt32(jsonObject["Level"]);
                }
            }
        }

        public override DescParamText GetDescParam(int level, bool isLevelUp)
        {
            // Only the replacement card's localized name is filled in, wrapped in a green
            // rich-text color tag. The level and isLevelUp arguments are unused, and the other
            // four parameters are empty.
            var reviveCardName = string.Format("<color=#008000ff>{0}</color>", Singleton<LeveledCardPresets>.Instance.GetCardDefinition(_revive).GetLocalizedName());
            return new DescParamText(reviveCardName, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }
}
