using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    /// <summary>
    /// Base of every special-ability action. Apply picks the targets and starts the cast effects;
    /// once the lead cast (staticCam) has played, ApplyAfterCast lands the effect on them.
    /// </summary>
    public abstract class AAction
    {
        /// <summary>
        /// Seconds a cast effect plays before ApplyAfterCast runs.
        /// </summary>
        private const float CastDuration = 1f;

        public SpecialAbility parentAbility;

        /// <summary>
        /// "Value" of the ability data, one entry per ability level.
        /// </summary>
        private int[] _levelValues = new int[0];

        protected AAction(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
        {
            this.parentAbility = parentAbility;
            ParseData(parentAbility.InfoAbility.Data);
        }

        public virtual void RegisterListeners()
        {
        }

        public virtual void UnregisterListeners()
        {
        }

        public abstract bool Apply();

        /// <summary>
        /// Lands the effect on the targets Apply picked; called once the lead cast has played.
        /// </summary>
        public virtual void ApplyAfterCast()
        {
        }

        /// <summary>
        /// Ability data is a JSON object: {"Value": [v0, v1, ...]}, where v0 is the value at the
        /// level the ability becomes available (AviableFromlevel), v1 one card level higher, and
        /// so on; levels past the end use the last entry. Active abilities also read "Cooldown"
        /// (one int). Empty data or a missing "Value" gives the value 0.
        /// </summary>
        protected virtual void ParseData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            var json = (JsonObject)JsonWrapper.DeserializeObject(data);
            if (json.ContainsKey("Value"))
            {
                var jsonValues = json["Value"] as JsonArray;
                if (jsonValues != null)
                {
                    _levelValues = jsonValues.ConvertAll<int>(Convert.ToInt32).ToArray();
                }
            }
        }

        /// <summary>
        /// The value at a card level: the level counts from AviableFromlevel and is clamped into
        /// the "Value" array.
        /// </summary>
        protected int GetLevelValue(int playerLevel)
        {
            if (_levelValues.Length == 0)
            {
                return 0;
            }
            var abilityLevel = Mathf.Clamp(playerLevel - parentAbility.InfoAbility.AviableFromlevel, 0, _levelValues.Length - 1);
            return _levelValues[abilityLevel];
        }

        /// <summary>
        /// The first text is the value at this level; with isLevelUp it also shows the change at
        /// the next level ("10 +5"). Below the available level no change is shown.
        /// </summary>
        public virtual DescParamText GetDescParam(int level, bool isLevelUp)
        {
            var abilityValue = _levelValues.Length > 0 ? GetLevelValue(level).ToString() : string.Empty;
            var abilityLevel = level - parentAbility.InfoAbility.AviableFromlevel;
            if (isLevelUp && abilityLevel >= 0 && _levelValues.Length > abilityLevel + 1)
            {
                var offset = _levelValues[abilityLevel + 1] - _levelValues[abilityLevel];
                if (offset > 0)
                {
                    abilityValue = string.Format("{0} <color=#bada55>+{1}</color>", abilityValue, offset);
                }
                if (offset < 0)
                {
                    abilityValue = string.Format("{0} <color=#bada55>-{1}</color>", abilityValue, Mathf.Abs(offset));
                }
            }
            return new DescParamText(abilityValue, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Health the ability adds to a card's quality score; abilities that heal override it.
        /// </summary>
        public virtual float GetQualityRatingHealth()
        {
            return 0;
        }

        /// <summary>
        /// Attack the ability adds to a card's quality score.
        /// </summary>
        public virtual float GetQualityRatingAttack()
        {
            return 0;
        }

        protected void UseCastEnemyEffect(MatchCardController target, bool staticCam)
        {
            UseCast(target, "CastEnemy", staticCam);
        }

        protected void UseCastFriendlyEffect(MatchCardController target, bool staticCam)
        {
            UseCast(target, "CastFriendly", staticCam);
        }

        /// <summary>
        /// Plays the cast on the target. Each Apply makes exactly one lead cast (staticCam); after
        /// it ApplyAfterCast runs. The wait runs on the caster's team, which outlives a dying
        /// caster.
        /// </summary>
        private void UseCast(MatchCardController target, string castTrigger, bool staticCam)
        {
            target.Effect.effects.SetTrigger(castTrigger);
            if (staticCam)
            {
                parentAbility.PlayerTeam.StartCoroutine(ApplyAfterCastDelayed());
            }
        }

        private IEnumerator ApplyAfterCastDelayed()
        {
            yield return new WaitForSeconds(CastDuration);
            ApplyAfterCast();
        }
    }
}
