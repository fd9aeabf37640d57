using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// Balance of card levels: stats per level, upgrade costs, max levels, team slots and
    /// evolution. The values here are the defaults; the server's balance replaces them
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
            public QualityModificator AttackerModificators = new QualityModificator();
            public QualityModificator TankModificators = new QualityModificator();
            public QualityModificator GoalKeeperModificators = new QualityModificator();
            public QualityModificator AssassinModificators = new QualityModificator();

            public CardClass CommomCard = CreateCardClass(1);
            public CardClass RareCard = CreateCardClass(2);
            public CardClass EpicCard = CreateCardClass(3);
            public CardClass LegendaryCard = CreateCardClass(4);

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

            /// <summary>
            /// Default increments: a rarer card gains more per level.
            /// </summary>
            private static CardClass CreateCardClass(int factor)
            {
                return new CardClass
                {
                    AttackerIncrement = new LevelIncrement(3 * factor, 6 * factor, 0, 1, 10 * factor),
                    DefenderIncrement = new LevelIncrement(1 * factor, 8 * factor, 1 * factor, 0, 10 * factor),
                    GoalkeeperIncrement = new LevelIncrement(1 * factor, 10 * factor, 1 * factor, 0, 10 * factor),
                    MidfielderIncrement = new LevelIncrement(2 * factor, 6 * factor, 0, 1, 10 * factor)
                };
            }
        }

        public static LeveledPresets leveledPresets = new LeveledPresets();

        public static int UpgradesToLegendaryNeeded = 3;
        public static int PlayerMaxShields = 3;
        public static int OpponentMaxShields = 3;
        public static int DefenseValForOneShield = 100;
        public static int CardsBaseForLevel2 = 2;
        public static int CardsBaseForLevel5 = 20;
        public static int BeforeLevel5CardsInc = 4;
        public static int AfterLevel5CardsInc = 10;

        /// <summary>
        /// Copies needed to reach a level: index 0 is level 2; levels past the end use the last.
        /// </summary>
        public static int[] LevelsCardPrice = { 2, 4, 10, 20, 50, 100, 200, 400, 800 };

        public static int[] CardSlotLevelUnlock = { 1, 1, 1, 1, 1, 2, 3, 4 };

        /// <summary>
        /// The player level that unlocks each team slot: the four active slots first, then the
        /// bench.
        /// </summary>
        public static int[] ActiveCardLevelUnlock = { 1, 1, 1, 1, 1, 2, 3, 4 };

        public static float QualityWeightAttack = 1f;
        public static float QualityWeightHP = 1f;
        public static float QualityWeightArmor = 1f;
        public static float QualityWeightSpeed = 1f;

        public static int CommonMaxLevel = 10;
        public static int RareMaxLevel = 10;
        public static int EpicMaxLevel = 10;
        public static int LegendaryMaxLevel = 10;

        public static int BaseQualityCommon = 100;
        public static int BaseQualityRare = 150;
        public static int BaseQualityEpic = 200;
        public static int BaseQualityLegendary = 300;

        public static int BaseCoinPriceCommon = 5;
        public static int BaseCoinPriceRare = 50;
        public static int BaseCoinPriceEpic = 500;
        public static int BaseCoinPriceLegendary = 5000;

        public static int CommonEvolvePrice = 10;
        public static int RareEvolvePrice = 20;
        public static int EpicEvolvePrice = 50;
        public static int LegendaryEvolvePrice = 100;

        /// <summary>
        /// Factor per level of arena (1 + the server's increment).
        /// </summary>
        public static float LevelMultiplicator = 1.1f;

        /// <summary>
        /// The player level from which cards can evolve.
        /// </summary>
        public static int AviableEvolveOnLevel = 5;

        /// <summary>
        /// The card level from which a card can evolve.
        /// </summary>
        public static int BaseEvolveLevel = 5;

        public static int[] CardsGetByEvolveOnLevel = { 1, 2, 3, 4, 5 };

        /// <summary>
        /// Coin price of each level by rarity name: index 0 is level 2; levels past the end use the
        /// last.
        /// </summary>
        public static Dictionary<string, int[]> LevelsCoinPrice = new Dictionary<string, int[]>
        {
            { PlayerRarityTag.Common.ToString(), new[] { 5, 20, 50, 150, 400, 1000, 2000, 4000, 8000 } },
            { PlayerRarityTag.Rare.ToString(), new[] { 50, 150, 400, 1000, 2000, 4000, 8000, 20000, 50000 } },
            { PlayerRarityTag.Epic.ToString(), new[] { 400, 1000, 2000, 4000, 8000, 20000, 50000, 100000, 100000 } },
            { PlayerRarityTag.Legendary.ToString(), new[] { 5000, 10000, 20000, 50000, 100000, 100000, 100000, 100000, 100000 } }
        };

        /// <summary>
        /// Player XP for upgrading a card to each level by rarity: index 0 is level 2; levels past
        /// the end use the last.
        /// </summary>
        public static Dictionary<PlayerRarityTag, int[]> LevelsXPGaine = new Dictionary<PlayerRarityTag, int[]>
        {
            { PlayerRarityTag.Common, new[] { 4, 5, 6, 10, 25, 50, 100, 200, 400 } },
            { PlayerRarityTag.Rare, new[] { 6, 10, 25, 50, 100, 200, 400, 600, 800 } },
            { PlayerRarityTag.Epic, new[] { 25, 50, 100, 200, 400, 600, 800, 1000, 1000 } },
            { PlayerRarityTag.Legendary, new[] { 250, 300, 400, 600, 800, 1000, 1000, 1000, 1000 } }
        };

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
