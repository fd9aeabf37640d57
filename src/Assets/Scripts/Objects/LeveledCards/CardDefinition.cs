using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// One card of the catalogue: its identity, class and rarity, base fight stats (level 1) and
    /// special abilities. LeveledCardPresets holds them; the server form is CardDef.
    /// </summary>
    public class CardDefinition : ScriptableObject
    {
        public CardID CardID;
        public string Name;
        public int AvailableFromArena;
        public PlayerClassTag ClassTag;
        public PlayerRarityTag RarityTag;
        public string Country;

        public float Damage;
        public float Health;
        public float Armor;
        public float Initiative;
        public int Shield;
        public int LifeDrain;
        public int Spike;
        public PlayerAttackType AttackType;
        public int DefensePriority;
        public int NumOfAttack = 1;
        public int TauntBreak;
        public bool IgnoreTaunt;
        public bool StealthHunter;

        /// <summary>
        /// The card this one evolves into; Undefined when it does not evolve.
        /// </summary>
        public CardID Evolution = CardID.Undefined;

        public SpecialAbilityInfo[] SpecialAbilityAction;

        public PlayerAvatarDefinition AvatarDefinition;

        /// <summary>
        /// The card's name in the current language: the translation of the term Name, or Name itself
        /// when the table has no such term.
        /// </summary>
        public string GetLocalizedName()
        {
            string translation = LocalizationManager.GetTranslation(Name);
            return string.IsNullOrEmpty(translation) ? Name : translation;
        }
    }
}
