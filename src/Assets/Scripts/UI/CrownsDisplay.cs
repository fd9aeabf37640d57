/*
 * Keeps a text showing the player's crown count: it prints PlayfabManager.Crowns on enable and
 * then follows SignalOnCrownsChanged until disabled.
 */
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class CrownsDisplay : MonoBehaviour
    {
        public TextMeshProUGUI AmountText;

        private void OnEnable()
        {
            this.UpdateAmountText(Singleton<Playfab.PlayfabManager>.Instance.Crowns);
            Singleton<Playfab.PlayfabManager>.Instance.SignalOnCrownsChanged.AddListener(UpdateAmountText);
        }

        private void OnDisable()
        {
            // Unsubscribes only when the manager instance exists.
            if(Singleton<Playfab.PlayfabManager>.Instance != null)
                Singleton<Playfab.PlayfabManager>.Instance.SignalOnCrownsChanged.RemoveListener(UpdateAmountText);
        }

        private void UpdateAmountText(int amount)
        {
            this.AmountText.text = amount.ToString();
        }
    }
}
