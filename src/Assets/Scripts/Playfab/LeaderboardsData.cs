/*
 * Serializable shapes for card and balance data that arrive as JSON with short field names, plus
 * their conversion into game objects. SpecAbInfo and CardDef turn into SpecialAbilityInfo and
 * CardDefinition, and CardDef can also be built back from a definition. CardsStats.SetConstant
 * copies a full balance table into the static CardUpgradeConstants and rebuilds its leveled
 * presets. Because those targets are static, the values from the last successful SetConstant call
 * are the ones the rest of the game sees.
 */
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using DorlaVia.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    [System.Serializable]
    public class SpecAbInfo
    {
        public SpecAbInfo() { }

        public string Action; //ab name <SpecialAbilityAction>
        public int Type; //Save type: SaveType: <int>
        public int AviableFromLevel; //level when unlockable
        public string Data; //<AbilityData>
        /// <summary>
        /// Action is parsed ignoring letter case. An unknown name, or a null one, since
        /// ArgumentNullException is an ArgumentException, falls back to None. A numeric string such
        /// as "5" parses to that numeric value even if no member has it.
        /// </summary>
        public SpecialAbilityInfo ToData()
        {
            SpecialAbilityInfo data = new SpecialAbilityInfo();
            // Overwritten on both paths below; the starting value is never used.
            SpecialAbilityAction action = new SpecialAbilityAction();
            try
            {
                action = (SpecialAbilityAction)System.Enum.Parse(typeof(SpecialAbilityAction), Action, true);
            }
            catch (System.ArgumentException)
            {
                action = SpecialAbilityAction.None;
            }
            data.Action = action;
            data.AviableFromlevel = AviableFromLevel;
            data.Data = Data;

            return data;
        }
    }

    /// <summary>
    /// CT and RT are the class and rarity tags as ints, AfA is the arena a card unlocks from, Actns
    /// holds its abilities, and T names the card it evolves into.
    /// </summary>
    [System.Serializable]
    public class CardDef
    {
        public string ID;
        public string Name;
        public int CT;
        public int RT;
        public int AfA;
        public float Dmg;
        public float HP;
        public string Country;
        public List<SpecAbInfo> Actns;
        public float Initiative;
        public float Armor;
        public int Shield;
        public int LifeDrain;
        public int Spike;
        public int AttackType;
        public int DefensePriority;
        public int NumOfAttacks = 1;
        public int TauntBreak;
        public bool IgnoreTaunt;
        public bool StealthHunter;
        public string T = string.Empty;

        public CardDef() { }
        /// <summary>
        /// Starts from the preset definition for the ID and writes the fields below onto it, so any
        /// field not written here keeps the preset's value. If there is no preset, a fresh
        /// ScriptableObject with default values is used.
        /// </summary>
        public CardDefinition CreateDefinition()
        {

            // An unknown or misspelled ID becomes CardID.Undefined, and the preset lookup is made
            // for Undefined.
            CardID cardID = StringToID(ID);
            CardDefinition def = LeveledCardPresets.Instance.GetCardDefinition(cardID);
            if (def == null) def = ScriptableObject.CreateInstance<CardDefinition>();
            List<SpecialAbilityInfo> abilities= new List<SpecialAbilityInfo>();
            // Expects Actns to be present; an empty list gives a card with no abilities.
            for (int i =0;i < Actns.Count;i++)
            {
                abilities.Add(Actns[i].ToData());
            }
            def.SpecialAbilityAction = abilities.ToArray();
            def.CardID = cardID;
            def.Name = Name;
            def.AvailableFromArena = AfA;
            // Int-to-enum casts do no range check, so an out-of-range number becomes an undefined
            // enum value instead of failing.
            def.ClassTag = (PlayerClassTag)CT;
            def.RarityTag = (PlayerRarityTag)RT;
            def.Country = Country;
            def.Damage = Dmg;
            def.Health = HP;

            def.Armor = Armor;
            def.Shield = Shield;
            def.LifeDrain = LifeDrain;
            def.Spike = Spike;
            def.AttackType = (PlayerAttackType)AttackType;
            def.DefensePriority = DefensePriority;
            def.NumOfAttack = NumOfAttacks;
            def.TauntBreak = TauntBreak;
            def.IgnoreTaunt = IgnoreTaunt;
            def.StealthHunter = StealthHunter;

            def.Initiative = Initiative;

            // An empty T leaves Evolution as Undefined, and so does a T naming no CardID.
            CardID evolutionID=CardID.Undefined;
            if (T != string.Empty) evolutionID = StringToID(T);
            def.Evolution = evolutionID;

            return def;
        }
        /// <summary>
        /// Name, Country and T are not copied, so converting the result back gives a card with no
        /// evolution. The casts to int truncate toward zero: a Damage of 12.7 is stored as 12.
        /// </summary>
        public static CardDef CardDefFromCardDefinition(CardDefinition def)
        {
            //NOTE: Special Abilities are not supported
            return new CardDef() {
                ID = def.CardID.ToString(),
                CT = (int)def.ClassTag,
                RT = (int)def.RarityTag,
                AfA = def.AvailableFromArena,
                Dmg = (int)def.Damage,
                HP = (int)def.Health,
                
                Armor = (int)def.Armor,
                Shield = def.Shield,
                LifeDrain = def.LifeDrain,
                Spike = def.Spike,
                AttackType = (int)def.AttackType,
                DefensePriority = def.DefensePriority,
                NumOfAttacks = def.NumOfAttack,
                TauntBreak = def.TauntBreak,
                IgnoreTaunt = def.IgnoreTaunt,
                StealthHunter = def.StealthHunter,

                Initiative = (int)def.Initiative
            };
        }
        /// <summary>
        /// The parse is case-sensitive. A null or unknown string returns Undefined, while a numeric
        /// string returns that number cast to CardID.
        /// </summary>
        public static CardID StringToID(string stringID)
        {
            try
            {
                return (CardID)System.Enum.Parse(typeof(CardID), stringID);
            }
            catch (System.ArgumentException)
            {
                return CardID.Undefined;
            }
        }

        /// <summary>
        /// Each of the four class tags has its own ability type; any other tag gets None.
        /// </summary>
        public static AbilityType GetAbilityType(PlayerClassTag classTag)
        {
            switch (classTag)
            {
                case PlayerClassTag.Attacker:
                    return AbilityType.Boot;
                case PlayerClassTag.Defender:
                    return AbilityType.Boxer;
                case PlayerClassTag.Midfielder:
                    return AbilityType.Farts;
                case PlayerClassTag.Goalkeeper:
                    return AbilityType.ScorpionMagnet;
                default:
                    return AbilityType.None;
            }
        }
    }

    /// <summary>
    /// One rarity's balance row. The four increment arrays are used only if they hold at least five
    /// values; otherwise a default increment is built.
    /// </summary>
    [System.Serializable]
    public class CardRarityStats
    {
        public int RT; //rarity
        public int ML; //max level
        public int BQ; //base quality (Upgrades to legendary)
        public int BCP; //Base Coin Price (Upgrades to legendary)
        public int EvolveCost; //war gems price for evolution
        public int[] AI; //Attacker Increment for a level
        public int[] DI; //Defender Increment for a level
        public int[] GI; //Goalkeeper Increment for a level
        public int[] MI; //Midfielder Increment for a level
        public int[] CCI; //Coins cost Increment for a level
        public int[] XPAdd; //Xp for each level won
    }

    /// <summary>
    /// Weights for the four stats, copied into the QualityWeight constants.
    /// </summary>
    [System.Serializable]
    public class QualityWeights
    {
        public float Attack;
        public float HP;
        public float Speed;
        public float Armor;
    }

    /// <summary>
    /// The four class-mod arrays are used only if they hold at least four values each.
    /// </summary>
    [System.Serializable]
    public class CardStatsGeneral
    {
        public int PMS; //PlayerMaxShields
        public int OMS; //OpponentMaxShields
        public int DVf1S; //DefenseValForOneShield
        public int CBfL2; //CardsBaseForLevel2
        public int CBfL5; //CardsBaseForLevel5
        public int BL5CI; //BeforeLevel5CardsInc
        public int AL5CI; //AfterLevel5CardsInc
        public int UtLN; //UpgradesToLegendaryNeeded
        public float[] AM; //Attacker class mod
        public float[] DM; //Defender class mod
        public float[] MM; //Midfielder class mod
        public float[] GM; //Goalkeeper class mod
        public int[] LCP; //LevelsCardPrice
        public int[] CardSlotLevelUnlock; //levels when new deck slots are unlocked
        public int[] ActiveCardLevelUnlock; //levels when new active cards are unlocked
        public float LevelIncrement; //inc per level of arena
        public int[] CardsGetByEvolveOnLevel; //Amount of cards each evolve
        public int AviableEvolveOnLevel; //Aviable evolve
        public int BaseEvolveLevel; //Evolve increases from this level
    }

    /// <summary>
    /// A complete balance table; SetConstant needs all six parts to be present.
    /// </summary>
    [System.Serializable]
    public class CardsStats
    {
        public CardRarityStats Common;
        public CardRarityStats Rare;
        public CardRarityStats Epic;
        public CardRarityStats Legendary;
        public CardStatsGeneral CardStatsGen;
        public QualityWeights QualityWeights;

        /// <summary>
        /// If any part is null, it logs an error and leaves every constant untouched; otherwise it
        /// overwrites them all.
        /// </summary>
        public void SetConstant()
        {
            if(Common == null || Rare == null || Epic == null || Legendary == null || CardStatsGen == null || QualityWeights == null)
            {
                Debug.LogError("Set Cards upgrade constatnts from null");
                return;
            }
            CardUpgradeConstants.UpgradesToLegendaryNeeded = CardStatsGen.UtLN;
            CardUpgradeConstants.PlayerMaxShields = CardStatsGen.PMS;
            CardUpgradeConstants.OpponentMaxShields = CardStatsGen.OMS;
            CardUpgradeConstants.DefenseValForOneShield = CardStatsGen.DVf1S;
            CardUpgradeConstants.CardsBaseForLevel2 = CardStatsGen.CBfL2;
            CardUpgradeConstants.CardsBaseForLevel5 = CardStatsGen.CBfL5;
            CardUpgradeConstants.BeforeLevel5CardsInc = CardStatsGen.BL5CI;
            CardUpgradeConstants.AfterLevel5CardsInc = CardStatsGen.AL5CI;
            CardUpgradeConstants.LevelsCardPrice = CardStatsGen.LCP;
            CardUpgradeConstants.CardSlotLevelUnlock = CardStatsGen.CardSlotLevelUnlock;
            CardUpgradeConstants.ActiveCardLevelUnlock = CardStatsGen.ActiveCardLevelUnlock;
            CardUpgradeConstants.QualityWeightAttack = QualityWeights.Attack;
            CardUpgradeConstants.QualityWeightHP = QualityWeights.HP;
            CardUpgradeConstants.QualityWeightArmor = QualityWeights.Armor;
            CardUpgradeConstants.QualityWeightSpeed = QualityWeights.Speed;
            CardUpgradeConstants.CommonMaxLevel = Common.ML;
            CardUpgradeConstants.RareMaxLevel = Rare.ML;
            CardUpgradeConstants.EpicMaxLevel = Epic.ML;
            CardUpgradeConstants.LegendaryMaxLevel = Legendary.ML;
            CardUpgradeConstants.BaseQualityCommon = Common.BQ;
            CardUpgradeConstants.BaseQualityRare = Rare.BQ;
            CardUpgradeConstants.BaseQualityEpic = Epic.BQ;
            CardUpgradeConstants.BaseQualityLegendary = Legendary.BQ;
            CardUpgradeConstants.BaseCoinPriceCommon = Common.BCP;
            CardUpgradeConstants.BaseCoinPriceRare = Rare.BCP;
            CardUpgradeConstants.BaseCoinPriceEpic = Epic.BCP;
            CardUpgradeConstants.BaseCoinPriceLegendary = Legendary.BCP;
            CardUpgradeConstants.CommonEvolvePrice = Common.EvolveCost;
            CardUpgradeConstants.RareEvolvePrice = Rare.EvolveCost;
            CardUpgradeConstants.EpicEvolvePrice = Epic.EvolveCost;
            CardUpgradeConstants.LegendaryEvolvePrice = Legendary.EvolveCost;
            // Defender values feed the Tank modifiers and Midfielder values the Assassin
            // modifiers.
            CardUpgradeConstants.leveledPresets.AttackerModificators = CreateQualityMod(CardStatsGen.AM);
            CardUpgradeConstants.leveledPresets.TankModificators = CreateQualityMod(CardStatsGen.DM);
            CardUpgradeConstants.leveledPresets.GoalKeeperModificators = CreateQualityMod(CardStatsGen.GM);
            CardUpgradeConstants.leveledPresets.AssassinModificators = CreateQualityMod(CardStatsGen.MM);
            CardUpgradeConstants.leveledPresets.CommomCard = CreateCardClass(Common);
            CardUpgradeConstants.leveledPresets.RareCard = CreateCardClass(Rare);
            CardUpgradeConstants.leveledPresets.EpicCard = CreateCardClass(Epic);
            CardUpgradeConstants.leveledPresets.LegendaryCard = CreateCardClass(Legendary);
            // Stored as a multiplier: an increment of 0.1 becomes 1.1.
            CardUpgradeConstants.LevelMultiplicator = (CardStatsGen.LevelIncrement+1);
            CardUpgradeConstants.AviableEvolveOnLevel = CardStatsGen.AviableEvolveOnLevel;
            CardUpgradeConstants.BaseEvolveLevel = CardStatsGen.BaseEvolveLevel;
            CardUpgradeConstants.CardsGetByEvolveOnLevel = CardStatsGen.CardsGetByEvolveOnLevel;
            
            // Reused dictionaries are cleared first, so a second call does not throw on duplicate
            // keys.
            if (CardUpgradeConstants.LevelsCoinPrice == null)
            {
                CardUpgradeConstants.LevelsCoinPrice = new Dictionary<string, int[]>();
            }
            else
            {
                CardUpgradeConstants.LevelsCoinPrice.Clear();
            }
            // Coin prices are keyed by the rarity's name string, while the XP table below uses the
            // enum itself.
            CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Common.ToString(), Common.CCI);
            CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Rare.ToString(), Rare.CCI);
            CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Epic.ToString(), Epic.CCI);
            CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Legendary.ToString(), Legendary.CCI);

            //Xp gaine
            if(CardUpgradeConstants.LevelsXPGaine == null)
            {
                CardUpgradeConstants.LevelsXPGaine = new Dictionary<PlayerRarityTag, int[]>();
            }
            else
            {
                CardUpgradeConstants.LevelsXPGaine.Clear();
            }
            CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Common, Common.XPAdd);
            CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Rare, Rare.XPAdd);
            CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Epic, Epic.XPAdd);
            CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Legendary, Legendary.XPAdd);
        }

        /// <summary>
        /// Uses the first four values and ignores any extras; a shorter array gives a default
        /// modifier.
        /// </summary>
        CardUpgradeConstants.QualityModificator CreateQualityMod(float[] mods)
        {
            if (mods.Length >= 4)
            {
                return new CardUpgradeConstants.QualityModificator(mods[0], mods[1], mods[2], mods[3]);
            }
            else
            {
                return new CardUpgradeConstants.QualityModificator();
            }
        }

        /// <summary>
        /// Uses the first five values; a shorter array gives a default increment.
        /// </summary>
        CardUpgradeConstants.LevelIncrement CreateLevelIncrement(int[] inc)
        {
            if (inc.Length >= 5)
            {
                return new CardUpgradeConstants.LevelIncrement(inc[0], inc[1], inc[2], inc[3], inc[4]);
            }
            else
            {
                return new CardUpgradeConstants.LevelIncrement();
            }
        }

        /// <summary>
        /// Only the four class increment arrays go into the card class; the other rarity values are
        /// copied separately in SetConstant.
        /// </summary>
        CardUpgradeConstants.CardClass CreateCardClass(CardRarityStats card)
        {
            return new CardUpgradeConstants.CardClass
            {
                AttackerIncrement = CreateLevelIncrement(card.AI),
                DefenderIncrement = CreateLevelIncrement(card.DI),
                GoalkeeperIncrement = CreateLevelIncrement(card.GI),
                MidfielderIncrement = CreateLevelIncrement(card.MI)
            };
        }
    }
}
