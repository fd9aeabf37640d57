/*
 * Builds the settings for one campaign match and keeps the scene-wide campaign manager instance.
 * GetCampaignLevelSettings looks up the season and match and copies in the player's team from
 * GetPlayerCardSetupsForMatch. It expands the match's opponent entries into cards, fixes the
 * season's starting quality on first use, and scales the opponents with ScaleOpponentDifficulty
 * before shuffling them. Instance and Awake share the static _instance, _lock and
 * _applicationIsQuitting fields with OnDestroy. Once the kept instance is destroyed, Instance
 * returns null for the rest of the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.SoccerMatchManager
{
    [System.Serializable]
    public class SoccerCampaignsManager : BaseSoccerCampaignsManager
    {
        #region Public Fields

        public static SoccerCampaignsManager Instance
        {
            get
            {
                // The quit flag is checked before the lock, so after the kept instance is
                // destroyed no new object is created.
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(SoccerCampaignsManager).Name);
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        // An existing manager in the loaded scenes is preferred; a new GameObject
                        // is created only when none is found.
                        _instance = (SoccerCampaignsManager)FindObjectOfType(typeof(SoccerCampaignsManager));

                        // With more than one manager present, the first one found is returned
                        // without renaming it or marking it DontDestroyOnLoad.
                        if (FindObjectsOfType(typeof(SoccerCampaignsManager)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject();
                            singleton.name = "(singleton) " + typeof(SoccerCampaignsManager).Name;
                            _instance = singleton.AddComponent<SoccerCampaignsManager>();

                            // The created object survives scene loads, so later scenes reuse it
                            // instead of creating another.
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            // The prefix is added once, so repeated lookups don't stack
                            // "(singleton)" onto the name.
                            if (!_instance.gameObject.name.Contains("(singleton)"))
                            {
                                _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                            }
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Filled in Awake from CampaignBackgroundDefinitions; it is empty until Awake has run.
        /// </summary>
        public Dictionary<CampaignBackgroundID, Sprite> CampaignBackgrounds;

        #endregion

        [SerializeField] CampaignBackgroundDefinition[] CampaignBackgroundDefinitions;

        #region Private and Protected Fields

        /// <summary>
        /// Instances come from scenes or from AddComponent in Instance, not from direct
        /// construction.
        /// </summary>
        protected SoccerCampaignsManager() { }

        #endregion

        #region BaseBehaviour Implementation

        /// <summary>
        /// Returns null when either the season or the match ID is unknown; otherwise every field of
        /// the result is filled here.
        /// </summary>
        public override ICampaignLevelSettings GetCampaignLevelSettings(string seasonID, string matchID)
        {
            SoccerSeason soccerSeason = (SoccerSeason)GetSeason(seasonID);

            if (soccerSeason == null)
            {
                return null;
            }

            SoccerMatch match = (SoccerMatch) soccerSeason.GetSeasonMatch(matchID);

            if (match == null)
            {
                return null;
            }

            CampaignLevelSettings campaignLevelSettings = new CampaignLevelSettings();

            campaignLevelSettings.MatchStarsPreset = soccerSeason.MatchStarsPreset;
            campaignLevelSettings.PlayerTeam = GetPlayerCardSetupsForMatch();
           
            // Each opponent entry contributes up to MaxCount copies at its BaseLevel, but the
            // total is capped at the number of entries. For example, three entries with MaxCount 2
            // give the first entry twice, the second once and the third not at all.
            List<CampaignOpponent> list = match.OpponentCards.ToList();
            var opponentNumber = match.OpponentCards.Length;
            List<LevelCardSetup> opponentCards = new List<LevelCardSetup>(opponentNumber);
            for (int i = 0; i < list.Count && opponentCards.Count < opponentNumber; ++i)
            {
                CampaignOpponent opponent = list[i];
                for (int j = 0; j < opponent.MaxCount && opponentCards.Count < opponentNumber; ++j)
                {
                    LevelCardSetup cardSetup = new LevelCardSetup()
                    {
                        CardID = opponent.ID,
                        Level = opponent.BaseLevel
                    };
                    opponentCards.Add(cardSetup); 
                }
            }

            // Apply differential scaling
            float playerQuality = soccerSeason.StartingQuality;
            float targetQuality = soccerSeason.ExpectedQuality;

            // A non-positive StartingQuality means the season has no baseline yet. The current
            // team quality is measured, saved to PlayFab under the season's index and stored on
            // the season, so later matches in that season scale against the same value.
            if (playerQuality <= 0)
            {
                playerQuality = Singleton<LeveledCardPresets>.Instance.GetPlayerTeamQuality();
                
                Singleton<PlayfabManager>.Instance.SavePlayerQuality(GetSeasonIndex(soccerSeason.UniqueID.Value), playerQuality);
                soccerSeason.StartingQuality = playerQuality;
            }
            

            // Scaling is skipped when the season has no positive ExpectedQuality; opponents then
            // keep their base levels.
            if (targetQuality > 0)
            {
                ScaleOpponentDifficulty(opponentCards, playerQuality, targetQuality);
            }

            //Randomize decks
            opponentCards = opponentCards.OrderBy(c => UnityEngine.Random.value).ToList();

            // OpponentTeam is taken after the shuffle, so its order is random on each call.
            campaignLevelSettings.OpponentName = match.OpponentName;
            campaignLevelSettings.OpponentTeam = opponentCards.ToArray();
            campaignLevelSettings.UnlockedStars = match.GetNumberOfUnlockedStars();
            campaignLevelSettings.OpponentControlType = PlayerControlType.AI;
            campaignLevelSettings.PlayerControlType = PlayerControlType.Channel1;
            campaignLevelSettings.EnergyCost = GlobalData.ApplicationDataLoaded.MatchEnergyPriceCmp;
            campaignLevelSettings.LevelNumber = match.LevelNumber;
            campaignLevelSettings.SeasonID = seasonID;
            campaignLevelSettings.MatchID = matchID;

            return campaignLevelSettings;
        }

        /// <summary>
        /// Differential Scaling Algorithm for Card Levels AND Evolutions. 
        /// </summary>
        /// <param name="opponentCards"></param>
        /// <param name="targetQuality"></param>
        /// <param name="expectedQuality"></param>
        private void ScaleOpponentDifficulty(List<LevelCardSetup> opponentCards, float targetQuality, float expectedQuality)
        {
            float solvableQuality = targetQuality - expectedQuality;
            float assignableQuality = solvableQuality;

            //------------
            //P1 Add Cards
            //------------
            var count = CardUpgradeConstants.ActivePlayersSlots(Singleton<PlayfabManager>.Instance.Player.Level);

            // Cards are added only when the player's active slot count exceeds the opponent count
            // by more than two.
            if (count - opponentCards.Count > 2)
            {
                while (opponentCards.Count < count)
                {
                    bool addedCard = false;
                    // Higher rarity cards are tried first. OrderByDescending copies the list when
                    // the foreach starts, so evolutions added in a round are themselves considered
                    // only in the next round.
                    IOrderedEnumerable<LevelCardSetup> orderedPlayers = opponentCards
                        .OrderByDescending(c => Singleton<LeveledCardPresets>.Instance.GetCardDefinition(c.CardID).RarityTag);
                    
                    // Check evolutions
                    foreach (LevelCardSetup cardSetup in orderedPlayers)
                    {
                        if (opponentCards.Count >= count) { break; }
                        
                        CardDefinition originalCard = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardSetup.CardID);
                        if (originalCard.Evolution == CardID.Undefined) { continue; }

                        CardDefinition evoCard = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(originalCard.Evolution);
                        float quality = Singleton<LeveledCardPresets>.Instance.GetQualityScoreAlt(originalCard.Evolution);
                    
                        // An evolution is added at level 1 only if its quality fits the remaining
                        // budget. The outer loop ends when a full round adds nothing or the slot
                        // count is reached.
                        if (quality <= assignableQuality)
                        {
                            addedCard = true;
                            opponentCards.Add(new LevelCardSetup() { CardID = originalCard.Evolution, Level = 1 });
                            
                            assignableQuality -= quality;
                        }
                    }

                    if (!addedCard)
                    {
                        break;
                    }
                }
            }
            
            //------------
            //P2 Set levels high to quickly consume smaller quality leftovers
            //------------
            float individualTarget = targetQuality / (4 * opponentCards.Count);

            foreach (LevelCardSetup cardSetup in opponentCards)
            {
                int level = cardSetup.Level;
                CardDefinition cardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardSetup.CardID);
                float defaultQuality = Singleton<LeveledCardPresets>.Instance.GetQualityScoreAlt(cardDef, cardSetup.Level);
                float cumulativeQuality = defaultQuality;
                
                float nextQuality;
                while ((nextQuality = Singleton<LeveledCardPresets>.Instance.GetQualityScoreAlt(cardDef, cardSetup.Level + 1)) < individualTarget)
                {
                    cardSetup.Level++;
                    cumulativeQuality = nextQuality;
                }

                assignableQuality -= cumulativeQuality - defaultQuality;
            }
            
            //------------
            //P3 Distribute leftover value evenly to all powerups
            //------------
            float[][] InfoTable = new float[opponentCards.Count][];
            List<int> Indices = new List<int>();
            for (int i = 0; i < opponentCards.Count; i++)
            {
                LevelCardSetup cardSetup = opponentCards[i];
                CardDefinition cardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardSetup.CardID);
                int startLevel = cardSetup.Level;
                int endLevel = 25;
                InfoTable[i] = new float [endLevel - startLevel + 1];
                for (int j = startLevel; j <= endLevel; j++)
                {
                    InfoTable[i][j-startLevel] = Singleton<LeveledCardPresets>.Instance.GetQualityScoreAlt(cardDef, j);
                }
                
                //Differentiate quality to get actual change value of level
                for (int j = InfoTable[i].Length - 1; j > 0; j--)
                {
                    InfoTable[i][j] -= InfoTable[i][j - 1];
                }
                
                Indices.Add(i);
            }

            //Differential quality of level loop
            int greatestLvlAdded = 1;
            // Each round gives every remaining card one more level if that step fits the remaining
            // budget, so levels spread evenly instead of piling onto one card. A card is dropped
            // for good once it reaches level 25 or its step costs more than what is left, even if
            // a later step would have fit.
            while(Indices.Count > 0)
            {
                List<int> roundIndices = new List<int>(Indices);
                foreach (int index in roundIndices)
                {
                    if (InfoTable[index].Length <= greatestLvlAdded || InfoTable[index][greatestLvlAdded] > assignableQuality)
                    {
                        Indices.Remove(index);
                        continue;
                    }
                    opponentCards[index].Level++;
                    assignableQuality -= InfoTable[index][greatestLvlAdded];
                }
                greatestLvlAdded++;
            }
        }

        public LevelCardSetup[] GetPlayerCardSetupsForMatch()
        {
            // A card with no cached data keeps LevelCardSetup's default level; the order of the
            // result follows the match team list.
            List<CardID> playerTeam = MultiplayerData.GetPlayerTeamForMatch();
            LevelCardSetup[] playerCardSetups = new LevelCardSetup[playerTeam.Count];
            
            for (int i = 0; i < playerTeam.Count; i++)
            {
                playerCardSetups[i] = new LevelCardSetup();
                playerCardSetups[i].CardID = playerTeam[i];

                //Assigning PlayerCard Level is needed because of LevelScreenController
                CardData card = CardData.GetCachedCardData(playerTeam[i]);
                if (card != null)
                {
                    playerCardSetups[i].Level = card.Level;
                }
            }

            return playerCardSetups;
        }

        #endregion

        #region Public Methods

        public void ResetProgress()
        {
            // The cast assumes every season in Seasons is a SoccerSeason.
            foreach (SoccerSeason season in Seasons.Cast<SoccerSeason>())
            {
                season.ResetProgress();
            }
        }

        [SerializeField] int[] _rewardStarReqs = new int[3] { 5, 10, 15, };
        public int GetRewardStarReq(int rewardIndex)
        {
            // The index is clamped, so with the default {5, 10, 15} an index of 7 returns 15 and
            // an index of -1 returns 5. The array must not be empty.
            return _rewardStarReqs[Mathf.Clamp(rewardIndex, 0, _rewardStarReqs.Length - 1)];
        }

        /// <summary>
        /// Method to update SoccerCampaignsManager at runtime set the StarReqs during runtime.
        /// </summary>
        /// <param name="reqs"></param>
        public void SetRewardStarReqs(int[] reqs)
        {
            // The array is stored by reference, so a caller that later edits its array also
            // changes the values returned here.
            _rewardStarReqs = reqs;
        }

        protected override void OnCampaignGlobalChange(Assets.ExternalAssets.DorlaVia.CampaignSystem.Season.ASeason season, Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType.CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }

        void SendPlayerStats(string unlockedCampaignID)
        {
        }

        public void OnDestroy()
        {
            // Only the kept instance sets the flag (a copy in a reloaded scene does not). The flag
            // is static and is never reset, so Instance returns null for the rest of the session.
            if (_instance == this)
                _applicationIsQuitting = true;
        }

        #endregion

        #region Special Functions

        protected virtual void Awake()
        {
            // Reading Instance registers this object as the kept singleton and marks it
            // DontDestroyOnLoad if no instance was set yet.
            _instance = Instance;
            CampaignBackgrounds = new Dictionary<CampaignBackgroundID, Sprite>();
            // Each background ID must appear only once, because Dictionary.Add throws on a
            // duplicate key.
            foreach (CampaignBackgroundDefinition item in CampaignBackgroundDefinitions)
            {
                CampaignBackgrounds.Add(item.ID, item.BackgroundSprite);
            }
        }

        #endregion

        #region Private and Protected Fields

        static readonly object _lock = new object();
        static SoccerCampaignsManager _instance;

        static bool _applicationIsQuitting = false;
        #endregion
    }

}
