using System.Collections;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.MainScreen
{
    /// <summary>
    /// The main screen: starts the league's current match.
    /// </summary>
    public class MainScreenController : PuppetBaseScreenController
    {
        /// <summary>
        /// Starts the league's current match once the opponent the server is asked for has come
        /// (MultiplayerData's next opponent).
        /// </summary>
        public void OnStartMatchClicked()
        {
            StartCoroutine(StartMatchWhenOpponentLoaded());
        }

        private IEnumerator StartMatchWhenOpponentLoaded()
        {
            yield return new WaitUntil(() => MultiplayerData.NextOpponent != null);
            MultiplayerLeaguesManager.Instance.StartCurrentMatch();
        }
    }
}
