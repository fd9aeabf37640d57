using System.Collections;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.TournamentScreen
{
    /// <summary>
    /// The tournament screen: on opening it asks the server for the reward of a tournament of the
    /// player's that has ended, and it starts tournament matches.
    /// </summary>
    public class TournamentScreenController : PuppetBaseScreenController
    {
        public override void OnScreenReady()
        {
            base.OnScreenReady();
            PlayfabManager.Instance.GetTournamentReward();
        }

        /// <summary>
        /// Starts a tournament match once the opponent the server is asked for has come
        /// (MultiplayerData's next opponent).
        /// </summary>
        public void OnStartMatchClicked()
        {
            StartCoroutine(StartMatchWhenOpponentLoaded());
        }

        private IEnumerator StartMatchWhenOpponentLoaded()
        {
            yield return new WaitUntil(() => MultiplayerData.NextOpponent != null);
            MultiplayerLeaguesManager.Instance.StartTournamentMatch();
        }
    }
}
