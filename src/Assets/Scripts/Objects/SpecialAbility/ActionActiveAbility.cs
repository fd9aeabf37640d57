using System;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;

namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// An ability the card casts itself at the start of its turn once its cooldown is 0. Casting
    /// sets the cooldown to its full length; each later turn end lowers it by one. A card starts
    /// the match with the full cooldown, so it casts every FullCooldownLength + 1 turns.
    /// </summary>
    public abstract class ActionActiveAbility : AAction
    {
        /// <summary>
        /// Value at the card's level (see AAction.ParseData).
        /// </summary>
        protected int _ActualValue;

        private int _fullCooldownLength;

        /// <summary>
        /// Set by a cast, so the end of the casting turn leaves the fresh cooldown alone.
        /// </summary>
        private bool _castThisTurn;

        public ActionActiveAbility(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
            _ActualValue = GetLevelValue(playerLevel);
            Cooldown = _fullCooldownLength;
        }

        /// <summary>
        /// Turns left before the next cast.
        /// </summary>
        public int Cooldown { get; private set; }

        public int FullCooldownLength
        {
            get { return _fullCooldownLength; }
        }

        public override void RegisterListeners()
        {
            parentAbility.Player.SignalOnEndTurn.AddListener(OnEndTurn);
        }

        public override void UnregisterListeners()
        {
            parentAbility.Player.SignalOnEndTurn.RemoveListener(OnEndTurn);
        }

        /// <summary>
        /// Called by the actions once their targets are found and cast: starts the cooldown and
        /// plays the caster's ability use.
        /// </summary>
        public override bool Apply()
        {
            Cooldown = _fullCooldownLength;
            _castThisTurn = true;
            parentAbility.Player.Controller.PlayUseAbility();
            return true;
        }

        /// <summary>
        /// Also reads "Cooldown": turns to wait between two casts.
        /// </summary>
        protected override void ParseData(string data)
        {
            base.ParseData(data);
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            var json = (JsonObject)JsonWrapper.DeserializeObject(data);
            if (json.ContainsKey("Cooldown"))
            {
                _fullCooldownLength = Convert.ToInt32(json["Cooldown"]);
            }
        }

        protected void UseCastSelf()
        {
            UseCastFriendlyEffect(parentAbility.Player.Controller, true);
        }

        private void OnEndTurn()
        {
            if (_castThisTurn)
            {
                _castThisTurn = false;
                return;
            }
            if (Cooldown > 0)
            {
                Cooldown--;
            }
        }
    }
}
