/*
 * Shows the player's crown totals and crown changes from the last match stored on the
 * PlayfabManager singleton. On enable it shows whatever results are already there. If there are
 * none yet, UpdateValues hides the four texts and the component listens for the results signal. It
 * stops listening as soon as UpdateValues finds results. Disabling clears LastMatchResults, so the
 * next enable waits for a new result.
 */
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.UI
{
    public class MatchResultsDisplay : MonoBehaviour
    {
        public TextMeshProUGUI CrownsLeft;
        public TextMeshProUGUI CrownsRight;
        public TextMeshProUGUI CrownsDiffLeft;
        public TextMeshProUGUI CrownsDiffRight;
        public Color Green;
        public Color Red;

        /// <summary>
        /// True only while UpdateValues is registered on SignalOnMatchResultsReceived, so
        /// Unsubscribe never removes a listener that was not added.
        /// </summary>
        private bool _bWaitingForMatchResults;

        private void OnEnable()
        {
            this.UpdateValues();
            // UpdateValues has already run, so when results are still null the texts stay hidden
            // until the signal fires.
            if (Singleton<PlayfabManager>.Instance.LastMatchResults == null)
            {
                _bWaitingForMatchResults = true;
                Singleton<PlayfabManager>.Instance.SignalOnMatchResultsReceived.AddListener(UpdateValues);
            }
        }

        private void OnDisable()
        {
            this.Unsubscribe();
            Singleton<PlayfabManager>.Instance.LastMatchResults = null;
        }

        private void Unsubscribe()
        {
            if (_bWaitingForMatchResults)
            {
                _bWaitingForMatchResults = false;
                Singleton<PlayfabManager>.Instance.SignalOnMatchResultsReceived.RemoveListener(UpdateValues);
            }
        }

        public void UpdateValues()
        {
            var matchResults = Singleton<PlayfabManager>.Instance.LastMatchResults;
            foreach (var text in new[] { CrownsLeft, CrownsRight, CrownsDiffLeft, CrownsDiffRight})
            {
                if(text != null)
                    text.gameObject.SetActive(matchResults != null);
            }

            if (matchResults != null)
            {
                // Results are present, so the wait ends here and later dispatches of the signal no
                // longer reach this component.
                Unsubscribe();
                this.CrownsLeft.text = matchResults.OrigOwnPts.ToString();
                this.CrownsRight.text = matchResults.OrigOppPts.ToString();

                // The left side is the player's own. The winner's change gets a "+" prefix and
                // Green, while LoserP is printed as it is, in Red. LastTimeAddedCrowns records the
                // player's own change: WinnerP on a win and LoserP on a loss.
                if (matchResults.Won)
                {
                    this.CrownsDiffLeft.text = "+" + matchResults.WinnerP;
                    Singleton<PlayfabManager>.Instance.LastTimeAddedCrowns = matchResults.WinnerP;
                    CrownsDiffLeft.color = this.Green;
                    this.CrownsDiffRight.text = matchResults.LoserP.ToString();
                    CrownsDiffRight.color = this.Red;
                }
                else
                {
                    Singleton<PlayfabManager>.Instance.LastTimeAddedCrowns = matchResults.LoserP;
                    this.CrownsDiffLeft.text = matchResults.LoserP.ToString();
                    CrownsDiffLeft.color = this.Red;
                    this.CrownsDiffRight.text = "+" + matchResults.WinnerP;
                    CrownsDiffRight.color = this.Green;
                }
            }
        }
    }
}
