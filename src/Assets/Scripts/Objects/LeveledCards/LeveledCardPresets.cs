/*
 * Keeps the singleton table of card definitions, the art, colours and localisation terms used to
 * present cards, and the quality scores derived from card stats. Initialize copies the serialized
 * definition array into a CardID-keyed dictionary and an ordered ID list, so definitions replaced
 * at runtime must go through SetNewCardsDefinitions. GetQualityScoreAlt scores one card from its
 * level stats, attack pattern and unlocked special abilities. The team-quality methods combine
 * those scores over the campaign's selected players. Ownership queries walk the definition array
 * and read cached Card and CardData objects rather than state held here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    public class LeveledCardPresets : Singleton<LeveledCardPresets>
    {
        /// <summary>
        /// Authoring order of this array sets the order of the available-ID list, of the ownership
        /// scans, and of tie-breaking in GetBestQualityOwnedCardID.
        /// </summary>
        [SerializeField]
        private CardDefinition[] _cardDefinitions;

        /// <summary>
        /// Filled only by Initialize and not saved with the object; until Initialize has run,
        /// GetCardDefinition finds nothing.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<Presets.CardID, CardDefinition> _cardDictionary = new Dictionary<Presets.CardID, CardDefinition>();

        #region Setting
        /// <summary>
        /// The rarity, class and ability asset groups below are read by switch-based getters that
        /// map each of the four enum values to one field and return that field as assigned in the
        /// inspector.
        /// </summary>
        [Space(5)]
        public Sprite BkgForCommonCard;
        public Sprite BkgForRareCard;
        public Sprite BkgForEpicCard;
        public Sprite BkgForLegendaryCard;

        [Space(5)]
        public Color ColorForCommonCard;
        public Color ColorForRareCard;
        public Color ColorForEpicCard;
        public Color ColorForLegendaryCard;

        [Space(5)]
        public Sprite AttackerIcon;
        public Sprite DefenderIcon;
        public Sprite MidfielderIcon;
        public Sprite GoalkeeperIcon;

        [Space(5)]
        public Sprite AbilityBootSprite;
        public Sprite AbilityBoxSprite;
        public Sprite AbilityFartSprite;
        public Sprite AbilityScorpionMagnetSprite;

        [Space(5)]
        public I2TermSelector AttackerTerm;
        public I2TermSelector DefenderTerm;
        public I2TermSelector MidfielderTerm;
        public I2TermSelector GoalKeeperTerm;

        [Space(5)]
        public I2TermSelector AttackerDescTerm;
        public I2TermSelector DefenderDescTerm;
        public I2TermSelector MidfielderDescTerm;
        public I2TermSelector GoalKeeperDescTerm;

        [Space(5)]
        public I2TermSelector CommonTerm;
        public I2TermSelector RareTerm;
        public I2TermSelector EpicTerm;
        public I2TermSelector LegendaryTerm;

        /// <summary>
        /// Holds the ability and stat sprite lists searched by
        /// GetAbilitySprite(SpecialAbilityAction) and GetStatSprite.
        /// </summary>
        public Avatars AvatarsDefinition;

        #endregion

        /// <summary>
        /// Exposes the serialized array itself; changing its elements does not update the
        /// dictionary or the ID list.
        /// </summary>
        public CardDefinition[] CardDefinitions
        {
            get { return _cardDefinitions; }
        }

        /// <summary>
        /// Returns null for an ID that Initialize did not register, so callers that dereference the
        /// result need a registered ID.
        /// </summary>
        public CardDefinition GetCardDefinition(Presets.CardID cardID)
        {
            CardDefinition cardDefinition;
            if (_cardDictionary.TryGetValue(cardID, out cardDefinition))
            {
                return cardDefinition;
            }
            
            return null;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any value outside the four rarities instead of
        /// returning a default sprite.
        /// </summary>
        public Sprite GetBackgroundSprite(Presets.PlayerRarityTag rarity)
        {
            switch (rarity)
            {
                case Presets.PlayerRarityTag.Common:
                    return BkgForCommonCard;
                case Presets.PlayerRarityTag.Rare:
                    return BkgForRareCard;
                case Presets.PlayerRarityTag.Epic:
                    return BkgForEpicCard;
                case Presets.PlayerRarityTag.Legendary:
                    return BkgForLegendaryCard;
                default:
                    throw new ArgumentOutOfRangeException("rarity");
            }
        }

        /// <summary>
        /// Scores the card at the level stored in its cached data, using the cached card's own
        /// definition.
        /// </summary>
        internal float GetQualityScoreAlt(Presets.CardID card)
        {
            Card returnedCard = Card.GetCachedCard(card);
            return GetQualityScoreAlt(returnedCard.Definition, returnedCard.Data.Level);
        }

        /// <summary>
        /// Scores a card at any level; the ID must be registered because the definition is passed
        /// on without a null check.
        /// </summary>
        internal float GetQualityScoreAlt(Presets.CardID card, int level)
        {
            CardDefinition definition = GetCardDefinition(card);
            return GetQualityScoreAlt(definition, level);
        }

        /// <summary>
        /// Score is effective health times effective attack. Attack is per-hit damage times the
        /// number of hits, tripled for Splash and quadrupled for All; health is level health plus
        /// armor. Each special ability unlocked at this level adds its own health and attack
        /// ratings before the product is taken. Example: damage 10 with two hits under Splash gives
        /// 60, health 100 plus armor 20 gives 120, and with no abilities the score is 7200.
        /// </summary>
        internal float GetQualityScoreAlt(CardDefinition card, int level)
        {
            CardUpgradeConstants.FighterLevelStats stats = CardUpgradeConstants.GetFighterLevelStats(card.CardID, level);

            float attack = stats.Damage * card.NumOfAttack;
            switch (card.AttackType)
            {
                case Presets.PlayerAttackType.Splash:
                    attack *= 3;
                    break;
                case Presets.PlayerAttackType.All:
                    attack *= 4;
                    break;
            }
            float health = stats.Health + card.Armor;

            if (card.SpecialAbilityAction != null)
            {
                for (int i = 0; i < card.SpecialAbilityAction.Length; ++i)
                {
                    var info = card.SpecialAbilityAction[i];
                    // Skips empty slots and abilities whose unlock level is above the scored
                    // level, so the score jumps at the level that unlocks one.
                    if (info == null || level < info.AviableFromlevel)
                    {
                        continue;
                    }

                    // Builds a temporary ability instance only to ask its action for its rating
                    // contributions.
                    var abil = new SpecialAbility.SpecialAbility(card, level, info);
                    if (abil != null)
                    {
                        health += abil.Action.GetQualityRatingHealth();
                        attack += abil.Action.GetQualityRatingAttack();
                    }
                }
            }
            return health * attack;
        }

        /// <summary>
        /// Scores each of the eight campaign slots, drops Undefined slots and sorts the scores
        /// ascending. The number of active slots comes from the player level derived from PlayFab
        /// XP. The minimum sums the weakest scores that fill those slots and the maximum sums the
        /// strongest. Example: scores 1, 2, 3, 4, 5 with three slots give minimum 6 and maximum 12;
        /// with more slots than scores, both equal the total.
        /// </summary>
        public void GetPlayerTeamQuality(out float minQuality, out float maxQuality)
        {
            var campaign = GlobalData.CampaignGlobalData;
            List<float> qualities = new List<float>();

            Presets.CardID[] ids = {
                                       campaign.AttackerEnumID,
                                       campaign.MidfielderEnumID,
                                       campaign.DefenderEnumID,
                                       campaign.GoalKeeperEnumID,
                                       campaign.AltAttackerEnumID,
                                       campaign.AltMidfielderEnumID,
                                       campaign.AltDefenderEnumID,
                                       campaign.AltGoalKeeperEnumID,
                                   };

            foreach (var card in ids)
            {
                if (card != Presets.CardID.Undefined)
                {
                    qualities.Add(GetQualityScoreAlt(card));
                }
            }

            qualities.Sort();

            int level = PlayerProfile.GetLevelByXP(Singleton<PlayfabManager>.Instance.Player.XP);
            int slots = CardUpgradeConstants.ActivePlayersSlots(level);

            minQuality = qualities.Take(slots).Sum();
            // Skipping Count minus slots leaves the top scores; the Max with zero keeps the skip
            // count from going negative when there are fewer scores than slots.
            maxQuality = qualities.Skip(Mathf.Max(0, qualities.Count() - slots)).Sum();
        }

        /// <summary>
        /// Same roster scoring as the out overload, returning the midpoint of minimum and maximum;
        /// the five-score example there gives 9.
        /// </summary>
        public float GetPlayerTeamQuality()
        {
            var campaign = GlobalData.CampaignGlobalData;
            List<float> qualities = new List<float>();

            Presets.CardID[] ids = {
                                       campaign.AttackerEnumID,
                                       campaign.MidfielderEnumID,
                                       campaign.DefenderEnumID,
                                       campaign.GoalKeeperEnumID,
                                       campaign.AltAttackerEnumID,
                                       campaign.AltMidfielderEnumID,
                                       campaign.AltDefenderEnumID,
                                       campaign.AltGoalKeeperEnumID,
                                   };

            foreach (var campaignCard in ids)
            {
                if (campaignCard != Presets.CardID.Undefined)
                {
                    qualities.Add(GetQualityScoreAlt(campaignCard));
                }
            }

            qualities.Sort();

            int level = PlayerProfile.GetLevelByXP(Singleton<PlayfabManager>.Instance.Player.XP);
            int slots = CardUpgradeConstants.ActivePlayersSlots(level);

            float min = qualities.Take(slots).Sum();
            float max = qualities.Skip(Mathf.Max(0, qualities.Count() - slots)).Sum();

            return 0.5f * (min + max);
        }

        /// <summary>
        /// Returns the sprite of the first ability action that has one in the avatar table, or null
        /// when none does; the definition and its ability array must be non-null.
        /// </summary>
        public Sprite GetAbilitySprite(CardDefinition definition)
        {
            Sprite result = null;
            for (int i = 0; i < definition.SpecialAbilityAction.Length; ++i)
            {
                result = GetAbilitySprite(definition.SpecialAbilityAction[i].Action);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        public Sprite GetAbilitySprite(Card card)
        {
            return GetAbilitySprite(card.Definition);
        }

        /// <summary>
        /// An unregistered ID gives a null definition, which the delegated overload then
        /// dereferences.
        /// </summary>
        public Sprite GetAbilitySprite(Presets.CardID card)
        {
            CardDefinition definition = GetCardDefinition(card);
            return GetAbilitySprite(definition);
        }

        /// <summary>
        /// Maps each ability type to a fixed term string; None gives null and any unlisted value
        /// throws.
        /// </summary>
        public string GetPlayerDefaultAbilityTerm(AbilityType abilityType)
        {
            switch (abilityType)
            {
                case AbilityType.None:
                    return null;

                case AbilityType.Boot:
                    return "Shoe";

                case AbilityType.Farts:
                    return "Fart";

                case AbilityType.Boxer:
                    return "Punch";

                case AbilityType.ScorpionMagnet:
                    return "ToiletBell";

                default:
                    throw new ArgumentOutOfRangeException("abilityType");
            }
        }

        /// <summary>
        /// Same four-way rarity switch as GetBackgroundSprite, throwing on other values.
        /// </summary>
        public Color GetBackgroundColor(Presets.PlayerRarityTag rarity)
        {
            switch (rarity)
            {
                case Presets.PlayerRarityTag.Common:
                    return ColorForCommonCard;
                case Presets.PlayerRarityTag.Rare:
                    return ColorForRareCard;
                case Presets.PlayerRarityTag.Epic:
                    return ColorForEpicCard;
                case Presets.PlayerRarityTag.Legendary:
                    return ColorForLegendaryCard;
                default:
                    throw new ArgumentOutOfRangeException("rarity");
            }
        }

        /// <summary>
        /// This and the two class getters after it share one rule: each of the four class tags maps
        /// to one field and anything else throws ArgumentOutOfRangeException.
        /// </summary>
        public Sprite GetPlayerClassSprite(Presets.PlayerClassTag playerClass)
        {
            switch (playerClass)
            {
                case Presets.PlayerClassTag.Attacker:
                    return AttackerIcon;
                case Presets.PlayerClassTag.Defender:
                    return DefenderIcon;
                case Presets.PlayerClassTag.Midfielder:
                    return MidfielderIcon;
                case Presets.PlayerClassTag.Goalkeeper:
                    return GoalkeeperIcon;
                default:
                    throw new ArgumentOutOfRangeException("playerClass");
            }
        }


        public I2TermSelector GetPlayerClassTerm(Presets.PlayerClassTag playerClass)
        {
            switch (playerClass)
            {
                case Presets.PlayerClassTag.Attacker:
                    return AttackerTerm;
                case Presets.PlayerClassTag.Defender:
                    return DefenderTerm;
                case Presets.PlayerClassTag.Midfielder:
                    return MidfielderTerm;
                case Presets.PlayerClassTag.Goalkeeper:
                    return GoalKeeperTerm;
                default:
                    throw new ArgumentOutOfRangeException("playerClass");
            }
        }

        public I2TermSelector GetPlayerClassDescription(Presets.PlayerClassTag playerClass)
        {
            switch (playerClass)
            {
                case Presets.PlayerClassTag.Attacker:
                    return AttackerDescTerm;
                case Presets.PlayerClassTag.Defender:
                    return DefenderDescTerm;
                case Presets.PlayerClassTag.Midfielder:
                    return MidfielderDescTerm;
                case Presets.PlayerClassTag.Goalkeeper:
                    return GoalKeeperDescTerm;
                default:
                    throw new ArgumentOutOfRangeException("playerClass");
            }
        }

        public I2TermSelector GetPlayerRarityTerm(Presets.PlayerRarityTag playerRarity)
        {
            switch (playerRarity)
            {
                case Presets.PlayerRarityTag.Common:
                    return CommonTerm;
                case Presets.PlayerRarityTag.Rare:
                    return RareTerm;
                case Presets.PlayerRarityTag.Epic:
                    return EpicTerm;
                case Presets.PlayerRarityTag.Legendary:
                    return LegendaryTerm;
                default:
                    throw new ArgumentOutOfRangeException("playerRarity");
            }
        }

        /// <summary>
        /// Built by Initialize and null before it; GetAllAvailableCardIDs hands out this same
        /// instance, so changes made by callers alter it directly and SetNewCardsDefinitions
        /// replaces it.
        /// </summary>
        [NonSerialized]
        private List<Presets.CardID> _availableCardIDs;

        public List<Presets.CardID> GetAllAvailableCardIDs()
        {
            return _availableCardIDs;
        }

        /// <summary>
        /// Rebuilds the ID list in array order and adds each definition to the dictionary.
        /// Dictionary.Add throws on a repeated CardID and a null element throws when its ID is
        /// read, so the array must hold distinct non-null definitions; running this again without
        /// clearing the dictionary also throws.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _availableCardIDs = new List<Presets.CardID>(_cardDefinitions.Length);

            for (int i = 0; i < _cardDefinitions.Length; i++)
            {
                CardDefinition definition = _cardDefinitions[i];
                Presets.CardID cardID = definition.CardID;
                _cardDictionary.Add(cardID, definition);
                _availableCardIDs.Add(cardID);
            }
        }

        /// <summary>
        /// Counts unlocked cards through the cached Card objects; returns 0 when no array is
        /// assigned.
        /// </summary>
        public int GetNumOfUnlockedCards()
        {
            if (_cardDefinitions != null)
            {
                int unlocked = 0;
                for (int i = 0; i < _cardDefinitions.Length; i++)
                {
                    Presets.CardID cardID = _cardDefinitions[i].CardID;
                    Card card = Card.GetCachedCard(cardID);

                    if (card.Unlocked)
                    {
                        unlocked += 1;
                    }
                }
                return unlocked;
            }
            return 0;
        }

        /// <summary>
        /// Returns null, not an empty list, when no array is assigned. Each owned card's ID is
        /// parsed back from its full string ID, so a string that fails to parse adds Undefined.
        /// </summary>
        public List<Presets.CardID> GetOwnedCards()
        {
            if (_cardDefinitions != null)
            {
                List<Presets.CardID> result = new List<Presets.CardID>();
                for (int i = 0; i < _cardDefinitions.Length; i++)
                {
                    Presets.CardID cardID = _cardDefinitions[i].CardID;
                    CardData cardData = CardData.GetCachedCardData(cardID);

                    if (cardData.Owned)
                    {
                        result.Add(Presets.CardIDUtils.ToEnum(cardData.CardFullID));
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Scans in array order and returns the first owned card, or Undefined when none is owned
        /// or no array is assigned.
        /// </summary>
        public Presets.CardID GetFirstOwnedCard()
        {
            if (_cardDefinitions != null)
            {
                for (int i = 0; i < _cardDefinitions.Length; i++)
                {
                    Presets.CardID cardID = _cardDefinitions[i].CardID;
                    CardData cardData = CardData.GetCachedCardData(cardID);

                    if (cardData.Owned)
                    {
                        return Presets.CardIDUtils.ToEnum(cardData.CardFullID);
                    }
                }
            }
            return Presets.CardID.Undefined;
        }

        public int GetNumOfOwnedCards()
        {
            if (_cardDefinitions != null)
            {
                int owneds = 0;
                for (int i = 0; i < _cardDefinitions.Length; i++)
                {
                    // Null entries are skipped here and not counted.
                    if (_cardDefinitions[i] == null)
                    {
                        continue;
                    }

                    Presets.CardID cardID = _cardDefinitions[i].CardID;
                    CardData cardData = CardData.GetCachedCardData(cardID);

                    if (cardData.Owned)
                    {
                        owneds += 1;
                    }
                }
                return owneds;
            }
            return 0;
        }

        /// <summary>
        /// Picks the owned card with the highest quality. The strict comparison keeps the earliest
        /// card in array order on a tie, and the starting value of -1 lets a card of quality 0 win.
        /// Returns Undefined when no card is owned.
        /// </summary>
        public Presets.CardID GetBestQualityOwnedCardID()
        {
            Presets.CardID outCardID = Presets.CardID.Undefined;
            if (_cardDefinitions != null)
            {
                int bestQuality = -1;
                for (int i = 0; i < _cardDefinitions.Length; i++)
                {
                    var cardID = _cardDefinitions[i].CardID;
                    var card = Card.GetCachedCard(cardID);
                    if (card.Data.Owned && card.GetQuality() > bestQuality)
                    {
                        outCardID = cardID;
                        bestQuality = card.GetQuality();
                    }
                }
            }
            return outCardID;
        }

        /// <summary>
        /// The dictionary is cleared first because Initialize uses Dictionary.Add and would throw
        /// on IDs already present; Initialize recreates the ID list itself and also reruns the base
        /// initialization.
        /// </summary>
        public void SetNewCardsDefinitions(CardDefinition[] cards)
        {
            _cardDefinitions = cards;
            _cardDictionary.Clear();
            Initialize();
        }

        /// <summary>
        /// Returns the sprite of the first table entry whose AbilityID matches, or null when the
        /// action has no entry.
        /// </summary>
        public Sprite GetAbilitySprite(SpecialAbilityAction action)
        {
            int index = AvatarsDefinition.AbilitiesSprites.FindIndex(x => x.AbilityID == action);

            if (index != -1)
            {
                return AvatarsDefinition.AbilitiesSprites[index].Image;
            }
            return null;
        }

        /// <summary>
        /// Same first-match lookup, over the stat sprite table.
        /// </summary>
        public Sprite GetStatSprite(StatsType stat)
        {
            int index = AvatarsDefinition.StatsSprites.FindIndex(x => x.StatID == stat);
            if (index != -1)
            {
                return AvatarsDefinition.StatsSprites[index].Image;
            }
            return null;
        }

        #region Misc
        /// <summary>
        /// Inspector menu action that converts every definition through CardDef and JsonUtility
        /// into one {"Cards": [...]} object, with commas only between entries, and writes it to the
        /// log.
        /// </summary>
        [ContextMenu("(Debug) Export card definitions to log")]
        public void ExportCardDefinitions()
        {
            System.Text.StringBuilder SB = new System.Text.StringBuilder();
            SB.Append("{\"Cards\": [");

            var defs = CardDefinitions;
            for (int i = 0; i < defs.Length; ++i)
            {
                string cardDefJson = UnityEngine.JsonUtility.ToJson(Assets.Scripts.Playfab.CardDef.CardDefFromCardDefinition(defs[i]));
                SB.Append(cardDefJson);

                if (i < defs.Length - 1)
                {
                    SB.Append(",");
                }
            }
            SB.Append("]}");
            Debug.Log(SB.ToString());
        }

        /// <summary>
        /// Inspector menu action that logs one catalog item JSON fragment for every CardID enum
        /// value, Undefined included, with the enum name as ItemId. Each fragment ends in a comma
        /// and the fragments are not wrapped in brackets.
        /// </summary>
        [ContextMenu("(Debug) Export invetory to log")]
        public void ExportItems()
        {
            string p1 = "{\"ItemId\": \"";
            string p2 = "\",\"ItemClass\": \"Card\", \"CatalogVersion\": \"Basic catalog\", \"DisplayName\": null, \"Description\": null,\"VirtualCurrencyPrices\": {},\"RealCurrencyPrices\": null,\"Tags\": [\"card\"],\"CustomData\": null,\"Consumable\": {\"UsageCount\": null, \"UsagePeriod\": null, \"UsagePeriodGroup\": null }, \"Container\": null, \"Bundle\": null, \"CanBecomeCharacter\": false, \"IsStackable\": true, \"IsTradable\": false, \"ItemImageUrl\": null, \"IsLimitedEdition\": false, \"InitialLimitedEditionCount\": 0, \"ActivatedMembership\": null },";

            string s = string.Empty;
            foreach (Presets.CardID cardID in Enum.GetValues(typeof(Presets.CardID)))
            {
                s += p1 + Presets.CardIDUtils.ToStringID(cardID) + p2;
            }
            Debug.Log(s);
        }
        #endregion
    }
}
