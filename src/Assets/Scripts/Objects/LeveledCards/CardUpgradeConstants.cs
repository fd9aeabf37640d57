using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// Balance of card levels: stats per level, upgrade costs, max levels, team slots and
    /// evolution, as the server's balance (title data "CardsStats") sets them at sign-in
    /// (CardsStats.SetConstant).
    /// </summary>
    public static class CardUpgradeConstants
    {
        /// <summary>
        /// A card's fight stats at one level.
        /// </summary>
        public struct FighterLevelStats
        {
            public int Damage;
            public int Health;
            public int Armor;
            public int Initiative;
        }

        /// <summary>
        /// A card's stats at one level, as the album shows them.
        /// </summary>
        public class LevelStats
        {
            public int Damage;
            public int Health;
            public int Armor;
            public int Initiative;
        }

        /// <summary>
        /// What one level adds to a card's stats and quality.
        /// </summary>
        public class LevelIncrement
        {
            public int Damage;
            public int Health;
            public int Armor;
            public int Initiative;
            public int Quality;

            public LevelIncrement()
            {
            }

            public LevelIncrement(int damage, int health, int armor, int initiative, int quality)
            {
                Damage = damage;
                Health = health;
                Armor = armor;
                Initiative = initiative;
                Quality = quality;
            }
        }

        /// <summary>
        /// Weights of the stats of one player class.
        /// </summary>
        public class QualityModificator
        {
            public float Attack = 1f;
            public float HP = 1f;
            public float Speed = 1f;
            public float Armor = 1f;

            public QualityModificator()
            {
            }

            public QualityModificator(float attack, float hp, float speed, float armor)
            {
                Attack = attack;
                HP = hp;
                Speed = speed;
                Armor = armor;
            }
        }

        /// <summary>
        /// The level increments of one rarity, by player class.
        /// </summary>
        public class CardClass
        {
            public LevelIncrement AttackerIncrement = new LevelIncrement();
            public LevelIncrement DefenderIncrement = new LevelIncrement();
            public LevelIncrement GoalkeeperIncrement = new LevelIncrement();
            public LevelIncrement MidfielderIncrement = new LevelIncrement();

            public LevelIncrement GetIncrement(PlayerClassTag classTag)
            {
                switch (classTag)
                {
                    case PlayerClassTag.Defender:
                        return DefenderIncrement;
                    case PlayerClassTag.Goalkeeper:
                        return GoalkeeperIncrement;
                    case PlayerClassTag.Midfielder:
                        return MidfielderIncrement;
                    default:
                        return AttackerIncrement;
                }
            }
        }

        /// <summary>
        /// The level increments by rarity and the quality weights by class (the defender's are
        /// the tank's, the midfielder's the assassin's).
        /// </summary>
        public class LeveledPresets
        {
            public QualityModificator AttackerModificators;
            public QualityModificator TankModificators;
            public QualityModificator GoalKeeperModificators;
            public QualityModificator AssassinModificators;

            public CardClass CommomCard;
            public CardClass RareCard;
            public CardClass EpicCard;
            public CardClass LegendaryCard;

            public CardClass GetCardClass(PlayerRarityTag rarity)
            {
                switch (rarity)
                {
                    case PlayerRarityTag.Rare:
                        return RareCard;
                    case PlayerRarityTag.Epic:
                        return EpicCard;
                    case PlayerRarityTag.Legendary:
                        return LegendaryCard;
                    default:
                        return CommomCard;
                }
            }
        }

        public static LeveledPresets leveledPresets = new LeveledPresets();

        public static int UpgradesToLegendaryNeeded;
        public static int PlayerMaxShields;
        public static int OpponentMaxShields;
        public static int DefenseValForOneShield;
        public static int CardsBaseForLevel2;
        public static int CardsBaseForLevel5;
        public static int BeforeLevel5CardsInc;
        public static int AfterLevel5CardsInc;

        /// <summary>
        /// Copies needed to reach a level: index 0 is level 2; levels past the end use the last.
        /// </summary>
        public static int[] LevelsCardPrice;

        public static int[] CardSlotLevelUnlock;

        /// <summary>
        /// The player level that unlocks each team slot: the four active slots first, then the
        /// bench.
        /// </summary>
        public static int[] ActiveCardLevelUnlock;

        public static float QualityWeightAttack;
        public static float QualityWeightHP;
        public static float QualityWeightArmor;
        public static float QualityWeightSpeed;

        public static int CommonMaxLevel;
        public static int RareMaxLevel;
        public static int EpicMaxLevel;
        public static int LegendaryMaxLevel;

        public static int BaseQualityCommon;
        public static int BaseQualityRare;
        public static int BaseQualityEpic;
        public static int BaseQualityLegendary;

        public static int BaseCoinPriceCommon;
        public static int BaseCoinPriceRare;
        public static int BaseCoinPriceEpic;
        public static int BaseCoinPriceLegendary;

        public static int CommonEvolvePrice;
        public static int RareEvolvePrice;
        public static int EpicEvolvePrice;
        public static int LegendaryEvolvePrice;

        /// <summary>
        /// Factor per level of arena (1 + the server's increment).
        /// </summary>
        public static float LevelMultiplicator;

        /// <summary>
        /// The player level from which cards can evolve.
        /// </summary>
        public static int AviableEvolveOnLevel;

        /// <summary>
        /// The card level from which a card can evolve.
        /// </summary>
        public static int BaseEvolveLevel;

        public static int[] CardsGetByEvolveOnLevel;

        /// <summary>
        /// Coin price of each level by rarity name: index 0 is level 2; levels past the end use the
        /// last.
        /// </summary>
        public static Dictionary<string, int[]> LevelsCoinPrice;

        /// <summary>
        /// Player XP for upgrading a card to each level by rarity: index 0 is level 2; levels past
        /// the end use the last.
        /// </summary>
        public static Dictionary<PlayerRarityTag, int[]> LevelsXPGaine;

        /// <summary>
        /// Stats of a card at a level: the definition's base stats (level 1) plus the increment of
        /// its rarity and class for every level above 1.
        /// </summary>
        public static FighterLevelStats GetFighterLevelStats(CardID cardID, int level)
        {
            CardDefinition definition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID);
            LevelIncrement increment = leveledPresets.GetCardClass(definition.RarityTag).GetIncrement(definition.ClassTag);
            int levels = Mathf.Max(0, level - 1);

            FighterLevelStats stats;
            stats.Damage = Mathf.RoundToInt(definition.Damage) + increment.Damage * levels;
            stats.Health = Mathf.RoundToInt(definition.Health) + increment.Health * levels;
            stats.Armor = Mathf.RoundToInt(definition.Armor) + increment.Armor * levels;
            stats.Initiative = Mathf.RoundToInt(definition.Initiative) + increment.Initiative * levels;
            return stats;
        }

        public static LevelStats GetLevelStats(CardID cardID, int level)
        {
            FighterLevelStats stats = GetFighterLevelStats(cardID, level);
            return new LevelStats
            {
                Damage = stats.Damage,
                Health = stats.Health,
                Armor = stats.Armor,
                Initiative = stats.Initiative
            };
        }

        public static LevelStats GetLevelStats(Card card, int level)
        {
            return GetLevelStats(card.Definition.CardID, level);
        }

        /// <summary>
        /// Stats of the card at the level the player has it.
        /// </summary>
        public static LevelStats GetLevelStats(Card card)
        {
            return GetLevelStats(card, card.Data.Level);
        }

        /// <summary>
        /// Quality of a card at a level: the base quality of its rarity plus the quality increment
        /// of its rarity and class for every level above 1.
        /// </summary>
        public static int GetQuality(CardDefinition definition, int level)
        {
            LevelIncrement increment = leveledPresets.GetCardClass(definition.RarityTag).GetIncrement(definition.ClassTag);
            return GetBaseQuality(definition.RarityTag) + increment.Quality * Mathf.Max(0, level - 1);
        }

        private static int GetBaseQuality(PlayerRarityTag rarity)
        {
            switch (rarity)
            {
                case PlayerRarityTag.Rare:
                    return BaseQualityRare;
                case PlayerRarityTag.Epic:
                    return BaseQualityEpic;
                case PlayerRarityTag.Legendary:
                    return BaseQualityLegendary;
                default:
                    return BaseQualityCommon;
            }
        }

        private static int GetMaxLevel(PlayerRarityTag rarity)
        {
            switch (rarity)
            {
                case PlayerRarityTag.Rare:
                    return RareMaxLevel;
                case PlayerRarityTag.Epic:
                    return EpicMaxLevel;
                case PlayerRarityTag.Legendary:
                    return LegendaryMaxLevel;
                default:
                    return CommonMaxLevel;
            }
        }

        /// <summary>
        /// True while the player's card is below the max level of its rarity.
        /// </summary>
        public static bool IsUpgradable(Card card)
        {
            return card.Data.Level < GetMaxLevel(card.Definition.RarityTag);
        }

        public static bool IsUpgradable(CardID cardID)
        {
            return IsUpgradable(Card.GetCachedCard(cardID));
        }

        /// <summary>
        /// Copies of the card needed to upgrade it to the given level.
        /// </summary>
        public static int GetNeededCardsForLevelUpgrade(int level)
        {
            return ForLevel(LevelsCardPrice, level);
        }

        /// <summary>
        /// Coins the upgrade of the card to the given level costs.
        /// </summary>
        public static int GetUpgradeCoinPrice(Card card, int level)
        {
            return ForLevel(LevelsCoinPrice[card.Definition.RarityTag.ToString()], level);
        }

        /// <summary>
        /// Player XP for upgrading a card of the rarity to the given level.
        /// </summary>
        public static int GetXPFromUpgrade(PlayerRarityTag rarity, int level)
        {
            return ForLevel(LevelsXPGaine[rarity], level);
        }

        /// <summary>
        /// Number of team slots (active and bench) unlocked at the player level.
        /// </summary>
        public static int ActivePlayersSlots(int playerLevel)
        {
            int slots = 0;
            for (int i = 0; i < ActiveCardLevelUnlock.Length; i++)
            {
                if (ActiveCardLevelUnlock[i] <= playerLevel)
                {
                    slots++;
                }
            }
            return slots;
        }

        /// <summary>
        /// The entry of a per-level table that starts at level 2; levels past the end use the last.
        /// </summary>
        private static int ForLevel(int[] values, int level)
        {
            return values[Mathf.Clamp(level - 2, 0, values.Length - 1)];
        }
    }
}
