/*
 * Runs once when this startup object starts. It first starts the analytics wrapper, then plays a
 * one-song playlist with a zero cross duration, and marks album tutorial 4 as done if tutorial 3
 * is already done. Next it picks the first screen from two Inspector fields: FirstRunInitialScreen
 * for players with no multiplayer win yet, InitialScreen for everyone else. Tutorial and
 * CurrentMatch start a match through the leagues manager. Album, Rewards and Campaign switch
 * screens through ScreenMgr.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Utils.Analytics;
using DorlaVia.Utils;
using System;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Sem se da cesta co se dela urcuje v jakem screenu se uvodini obrazovka otevre a na co to je nachystane.
    /// </summary>
    public class FirstScreenInitialization : MonoBehaviour
    {
        public enum ScreenType
        {
            Tutorial,
            CurrentMatch,
            Album,
            Rewards,
            Campaign
        }

        [Header("Tutorial")]
        public LevelGraphicPreset TutorialGraphicPreset;

        
        [Header("ScreenIDs")]
        public ScreenType FirstRunInitialScreen = ScreenType.CurrentMatch;
        public ScreenType InitialScreen = ScreenType.Campaign;

        private void Start()
        {
            GAWrapper.Instance.Init();

            SoundManager.SetCrossDuration(0f); 
            AudioClip[] list = new AudioClip[1];
            list[0] = SoundModel.Instance.PuppetSong;
            SoundManager.PlayList(list, null);

            // A player with album tutorial 3 done but tutorial 4 not done gets tutorial 4 marked
            // through TutorialCompleted, which also passes the name to PlayfabManager.
            if (GlobalData.HintsData.AlbumTutorial3Played == true && 
                GlobalData.HintsData.AlbumTutorial4Played == false)
            {
                GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string>()
                {
                    "AlbumTutorial4Played"
                });
            }

            // For example, with 0 multiplayer wins the default choice is CurrentMatch, and with 1
            // or more wins the default is Campaign. Either default can be changed in the
            // Inspector.
            ScreenType screenType = InitialScreen;
            if (GlobalData.StatsData.MatchesWonMultiplayer < 1)
            {
                screenType = FirstRunInitialScreen;
            }

            OnboardingAnalytics.OnGameLoaded();
            switch (screenType)
            {
                case ScreenType.Tutorial:
                    MultiplayerLeaguesManager.Instance.StartTutorialMatch();
                    break;
                case ScreenType.CurrentMatch:
                    MultiplayerLeaguesManager.Instance.StartMatch();
                    break;
                case ScreenType.Album:
                    ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
                    break;
                case ScreenType.Rewards:
                    ScreenMgr.ChangeScreen(ScreenIDs.REWARDS_SCREEN);
                    break;
                case ScreenType.Campaign:
                    ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
                    break;
                // Reached only when an integer outside the five named values has been cast to
                // ScreenType.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
