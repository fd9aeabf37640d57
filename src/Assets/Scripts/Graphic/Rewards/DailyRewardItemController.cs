using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Rewards
{
    /// <summary>
    /// One day of the daily rewards calendar: its number, its reward and whether it was claimed,
    /// can be claimed today or is still to come.
    /// </summary>
    public class DailyRewardItemController : MonoBehaviour
    {
        public enum State
        {
            Claimed,
            Claimable,
            Disabled
        }

        public TextMeshProUGUI DayText;
        public CurrencyDisplay Reward;
        public GameObject ClaimedGO;
        public GameObject ClaimableGO;
        public GameObject DisabledGO;

        public void SetupReward(State state, CurrencyAmount reward, int day)
        {
            DayText.text = day.ToString();
            Reward.SetCurrency(reward);
            ClaimedGO.SetActive(state == State.Claimed);
            ClaimableGO.SetActive(state == State.Claimable);
            DisabledGO.SetActive(state == State.Disabled);
        }
    }
}
