/*
 * Defines a serializable league season that keeps its arenas in Matches and its progress in a
 * MultiplayerLeagueSO built by Initialize. Awake passes the arenas to Initialize. Changes raised
 * by the save object are converted to campaign change types and sent out as both local and global
 * signals.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class MultiplayerLeague : ASeason
    {
        [SerializeField]
        protected List<MultiplayerArena> Matches = new List<MultiplayerArena>();

        /// <summary>
        /// Not serialized, so it is null until Initialize and is rebuilt with defaults on each
        /// call; SeasonSO hands it to the base class.
        /// </summary>
        [NonSerialized]
        private MultiplayerLeagueSO _seasonSO;

        public Sprite LeagueImage;
        public Sprite LeagueIcon;
        [Tooltip("Applied to glow and particle effects on the main screen")]
        public Color LeagueColor;
        public LevelGraphicPreset GraphicPreset;
        public PowerUpPreset DefaultPowerUpPreset;
        public BaseSoccerBrain DefaultBrain;
        public int MaxPeriodCoins = 100;

        
        [Header("Rewards")]
        public MultiReward MatchReward;
        public MultiReward RepeatReward;
        public RandomChestDefinition RandomChestDefinition;

        protected override ISeasonSO SeasonSO
        {
            get { return _seasonSO; }
        }

        public override void Initialize(List<ASeasonMatch> matches)
        {
            // The save object gets its defaults, ID and change handler before base.Initialize
            // runs, so SeasonSO already returns a complete object during that call.
            _seasonSO = new MultiplayerLeagueSO();
            _seasonSO.WriteDefaults();
            _seasonSO.ID = UniqueID.Value;
            _seasonSO.OnChangeEvent += OnCampaignSOChange;

            base.Initialize(matches);

    }

        public MultiplayerArena GetMultiplayerLeagueArena(string matchID)
        {
            // A direct cast: a match that is not a MultiplayerArena throws InvalidCastException,
            // and a null result stays null.
            return (MultiplayerArena)GetSeasonMatch(matchID);
        }

        private void OnCampaignSOChange(CampaignSOChangeType changeType)
        {
            CampaignChangeType campaignChangeType = changeType.ToCampaignType();

            // Each change is sent twice, first as the campaign type and then mapped on to its
            // global type.
            DispatchChangeSignal(campaignChangeType);
            DispatchGlobalChangeSignal(campaignChangeType.ToCampaignGlobalType());
        }

        private void OnCampaignRewardsChange(Reward.SeasonReward reward, CampaignRewardChangeType changeType)
        {
            // Reward changes go only to the global signal.
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }

        private void Awake()
        {
            // ConvertAll builds a new list of the same arenas, typed as ASeasonMatch for
            // Initialize.
            Initialize(Matches.ConvertAll<ASeasonMatch>(x => x));
        }
    }
}
