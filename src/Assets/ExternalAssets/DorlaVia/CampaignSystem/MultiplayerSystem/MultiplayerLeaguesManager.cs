/*
 * Concrete, single-instance league manager that builds level settings for a match against an AI
 * opponent. GetMultiplayerLevelSettings resolves the league and arena, moves MultiplayerData to
 * its next opponent, evens the teams and copies both card setups. It returns null at any missing
 * piece, which the base start methods treat as failure. StartTutorialMatch instead uses the
 * inspector's tutorial teams with abilities off, and falls back to a normal match when either team
 * is empty. The Instance property finds or creates one persistent component, and Awake and
 * OnDestroy keep the static fields in step with it.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class MultiplayerLeaguesManager : BaseMultiplayerLeaguesManager
    {
        /// <summary>
        /// StartTutorialMatch assigns these arrays directly and sets IgnoreAbility on their
        /// elements, so the flag stays set on these setups afterwards.
        /// </summary>
        public LevelCardSetup[] TutorialPlayerTeam;
        public LevelCardSetup[] TutorialOpponentTeam;
        #region Singleton

        /// <summary>
        /// Guards the lazy find-or-create in Instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static MultiplayerLeaguesManager _instance;
        /// <summary>
        /// Set only in OnDestroy, and never cleared here. Once it is true, Instance returns null
        /// for the rest of the run.
        /// </summary>
        private static bool _applicationIsQuitting;

        /// <summary>
        /// Protected, so instances come from a scene object or from AddComponent in Instance.
        /// </summary>
        protected MultiplayerLeaguesManager()
        {
        }

        public override ICampaignLevelSettings GetMultiplayerLevelSettings(string seasonID, string matchID)
        {
            MultiplayerLeague multiplayerLeague = (MultiplayerLeague) GetSeason(seasonID);
            if (multiplayerLeague == null)
            {
                return null;
            }

            // A missing league or arena returns null before any opponent is consumed.
            MultiplayerArena multiplayerArena = (MultiplayerArena) multiplayerLeague.GetSeasonMatch(matchID);
            if (multiplayerArena == null)
            {
                return null;
            }

            // Runs before the remaining checks, so a call that later returns null has still moved
            // on to the next opponent.
            MultiplayerData.UseNextOpponent();

            if (MultiplayerData.CurrentOpponent == null)
            {
                Debug.LogError("Multiplayer.CurrentOpponent == null");
                return null;
            }

            MultiplayerLevelSettings lvlSettings = new MultiplayerLevelSettings();

            // Called before both card setups are read, so they reflect whatever EqualTeams
            // changes.
            MultiplayerData.EqualTeams();
            lvlSettings.PlayerTeam = MultiplayerData.GetPlayerCardSetupsForMatch();
            lvlSettings.OpponentTeam = MultiplayerData.GetOpponentCardSetupsForMatch();

            // A missing or empty opponent team returns null, and the caller then reports the
            // failure.
            if (lvlSettings.OpponentTeam == null ||
                lvlSettings.OpponentTeam.Length < 1)
            {
                Debug.LogError("Loaded opponent with no cards!");
                return null;
            }

            // The player is driven by Channel1 input and the opponent by AI.
            lvlSettings.PlayerControlType = PlayerControlType.Channel1;
            lvlSettings.OpponentControlType = PlayerControlType.AI;

            // Crowns are scaled by the threshold: 150 crowns with a threshold of 300 gives 0.5.
            // Mathf.Lerp clamps t to 0..1, so 0.5 gives the midpoint of AIBaseDiff and AIMax, and
            // any crowns past the threshold give AIMax.
            float normCrowns = (float) PlayfabManager.Instance.Crowns / (float) MultiplayerData.AICrownThreshold;
             float difficulty = Mathf.Lerp(MultiplayerData.AIBaseDiff, MultiplayerData.AIMax, normCrowns);

            // Matches played are capped at MatchThreshold before scaling. For example, 5 matches
            // with an increment of 2 gives 5 * 2 / 100 = 0.1.
            int numMatches = Mathf.Min(GlobalData.StatsData.TimerMatchesPlayed, AIPreset.MatchThreshold);
            float bonus = numMatches * AIPreset.AIBoostIncrement / 100.0f;


            // The IDs travel with the settings so StartMatch can record them in the global
            // campaign data.
            lvlSettings.SeasonID = seasonID;
            lvlSettings.MatchID = matchID;
            return lvlSettings;
        }
        #region TutorialStuff!

        public bool StartTutorialMatch()
        {
            string currentSeasonID;
            string currentMatchID;
            // As in StartMatch(), the bool result is not checked.
            GetCurrentMatch(out currentSeasonID, out currentMatchID);

            // This advances the opponent before the tutorial teams are checked. The fallback's
            // level-settings lookup advances it once more.
            MultiplayerData.UseNextOpponent();

            //Check if we don't have Tutorial Teams available
            if (TutorialPlayerTeam == null || TutorialOpponentTeam == null ||
                TutorialPlayerTeam.Length < 1 || TutorialOpponentTeam.Length < 1)
            {
                Debug.LogError("Tutorial teams not defined!");
                // Falls back to the regular match path with MultiplayerData teams.
                return StartMatch();
            }

            MultiplayerLevelSettings lvlSettings = new MultiplayerLevelSettings();

            lvlSettings.PlayerTeam = TutorialPlayerTeam;
            lvlSettings.OpponentTeam = TutorialOpponentTeam;

            //Ignore card abilities for Tutorial
            foreach (LevelCardSetup setup in lvlSettings.PlayerTeam)
            {
                // Changes the shared setup objects, not copies.
                setup.IgnoreAbility = true;
            }

            foreach (LevelCardSetup setup in lvlSettings.OpponentTeam)
            {
                setup.IgnoreAbility = true;
            }

            lvlSettings.PlayerControlType = PlayerControlType.Channel1;
            lvlSettings.OpponentControlType = PlayerControlType.AI;

            lvlSettings.IsTutorial = true;

            lvlSettings.SeasonID = currentSeasonID;
            lvlSettings.MatchID = currentMatchID;

            // For non-null settings this always succeeds, so the method returns true.
            StartMatch(lvlSettings);

            return true;
        }

        #endregion

        /// <summary>
        /// Only forwards to the base handler.
        /// </summary>
        protected override void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            base.OnCampaignGlobalChange(season, changeType);
        }

        private void SendPlayerStats(string unlockedCampaignID)
        {
        }

        /// <summary>
        /// Returns null once the kept instance has been destroyed. Otherwise it reuses a scene
        /// instance or creates one on a new GameObject, and keeps it across scene loads.
        /// </summary>
        public static MultiplayerLeaguesManager Instance
        {
            get
            {
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat(
                        "[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.",
                        typeof(MultiplayerLeaguesManager).Name);
                    return null;
                }

                // Monitor locks are re-entrant, so the nested Instance call from Awake during
                // AddComponent does not block on this lock.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        // First looks for a component that already exists in the loaded scenes.
                        _instance = (MultiplayerLeaguesManager) FindObjectOfType(typeof(MultiplayerLeaguesManager));

                        // With more than one copy, the found one is returned without being renamed
                        // or kept across scene loads.
                        if (FindObjectsOfType(typeof(MultiplayerLeaguesManager)).Length > 1)
                        {
                            Debug.LogError(
                                "[Singleton] Something went really wrong" +
                                " - there should never be more than 1 singleton!" +
                                " Reopenning the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject();
                            singleton.name = "(singleton) " + typeof(MultiplayerLeaguesManager).Name;
                            // AddComponent runs Awake at once, and Awake calls Instance again
                            // while _instance is still null. That inner call finds this new
                            // component, keeps it across loads and returns it, and the outer
                            // assignment then stores the same object.
                            _instance = singleton.AddComponent<MultiplayerLeaguesManager>();

                            DontDestroyOnLoad(_instance.gameObject);
                        }
                        else
                        {
                            // The prefix is added only once, however many times this path runs.
                            if (!_instance.gameObject.name.Contains("(singleton)"))
                            {
                                _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                            }

                            // A scene-placed instance is also kept across scene loads.
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Destroying the kept instance sets the flag; a copy destroyed with its scene does not.
        /// </summary>
        public void OnDestroy()
        {
            if (_instance == this)
                _applicationIsQuitting = true;
        }
        #endregion

        protected virtual void Awake()
        {
            // If another instance is already stored, Instance returns it, and this component does
            // not replace it.
            _instance = Instance;
        }
    }
}
