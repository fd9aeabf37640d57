/*
 * Fills a reward preview with coin and card counts from a conditional reward and shows league-lock
 * badges for rarities that unlock later. Each Set call shows or hides one row and prints either
 * one amount or a "min-max" range. UpdateLeagueLocks finds the earliest arena each rarity appears
 * in across all card definitions. It compares that arena with the last unlocked season from the
 * main campaigns manager.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BriefcaseContentsDisplay : MonoBehaviour
    {
        [SerializeField]
        private GameObject Coins;
        [SerializeField]
        private GameObject Common;
        [SerializeField]
        private GameObject Rare;
        [SerializeField]
        private GameObject Epic;

        [SerializeField]
        private TextMeshProUGUI CoinsAmount;
        [SerializeField]
        private TextMeshProUGUI CommonAmount;
        [SerializeField]
        private TextMeshProUGUI RareAmount;
        [SerializeField]
        private TextMeshProUGUI EpicAmount;

        [SerializeField]
        GameObject LeagueLockRareObj;
        [SerializeField]
        TextMeshProUGUI LeagueLockRareTxt;
        [SerializeField]
        GameObject LeagueLockEpicObj;
        [SerializeField]
        TextMeshProUGUI LeagueLockEpicTxt;


        /// <summary>
        /// CountRewards gives a min and max per category. Rows where both are zero are hidden, and
        /// the league locks are recomputed on every call.
        /// </summary>
        public void InitializeFromConditionalReward(ConditionalRewardLevel3 reward)
        {
            ConditionalRewardExtensions.Amounts rewards = reward.CountRewards();
            this.SetCoins(rewards.Coins.Min, rewards.Coins.Max);
            this.SetCommon(rewards.CommonCards.Min, rewards.CommonCards.Max);
            this.SetRare(rewards.RareCards.Min, rewards.RareCards.Max);
            this.SetEpic(rewards.EpicCards.Min, rewards.EpicCards.Max);
            UpdateLeagueLocks();
        }

        /// <summary>
        /// max defaults to 0, so a call with one argument shows only min.
        /// </summary>
        public void SetCoins(long min, long max = 0L)
        {
            this.SetItem(this.Coins, this.CoinsAmount, min, max);
        }
        public void SetCommon(int amount, int max = 0)
        {
            this.SetItem(this.Common, this.CommonAmount, amount, max);
        }
        public void SetRare(int amount, int max = 0)
        {
            this.SetItem(this.Rare, this.RareAmount, amount, max);
        }
        public void SetEpic(int amount, int max = 0)
        {
            this.SetItem(this.Epic, this.EpicAmount, amount, max);
        }

        /// <summary>
        /// Hides the row when both values are at most zero. A range is printed only when max
        /// exceeds amount: (3,5) shows "3-5", (3,0) shows "3", (5,5) shows "5" and (0,4) shows
        /// "0-4".
        /// </summary>
        private void SetItem(GameObject display, TextMeshProUGUI text, long amount, long maxAmount = 0L)
        {
            if (amount <= 0 && maxAmount <= 0)
            {
                display.SetActive(false);
                return;
            }
            display.SetActive(true);
            text.text = amount.ToString() + ((maxAmount > amount) ? "-" + maxAmount.ToString() : string.Empty);
        }

        /// <summary>
        /// Both badges start hidden, so with no definitions none of them show.
        /// </summary>
        void UpdateLeagueLocks()
        {
            LeagueLockEpicObj.SetActive(false);
            LeagueLockRareObj.SetActive(false);
            CardDefinition[] definitions = Singleton<LeveledCardPresets>.Instance.CardDefinitions;
            if (definitions == null || definitions.Length < 1)
            {
                return;
            }
            // Lowest AvailableFromArena for each rarity. A value stays int.MaxValue when no
            // definition has that rarity.
            int rareLockedIx = int.MaxValue;
            int epicLockedIx = int.MaxValue;
            foreach (var definition in definitions)
            {
                if (definition.RarityTag == PlayerRarityTag.Rare)
                {   
                    rareLockedIx = Mathf.Min(definition.AvailableFromArena, rareLockedIx);
                }
                else if (definition.RarityTag == PlayerRarityTag.Epic)
                {
                    epicLockedIx = Mathf.Min(definition.AvailableFromArena, epicLockedIx);
                }
            }

            var manager = ACampaignsManager.MainManager;

            // Adds 1 to the season index before comparing it with AvailableFromArena. Example: a
            // last unlocked season at index 2 gives 3, so a rarity first available from arena 4
            // shows a lock reading "4" and one from arena 3 shows none.
            var seasonIx = manager.GetSeasonIndex(manager.GetLastUnlockedSeasonID()) + 1;

            if (rareLockedIx > seasonIx)
            {
                
                LeagueLockRareObj.SetActive(true);
                LeagueLockRareTxt.text = (rareLockedIx).ToString();
            }
            if (epicLockedIx > seasonIx)
            {
                LeagueLockEpicObj.SetActive(true);
                LeagueLockEpicTxt.text = (epicLockedIx).ToString();
            }
        }
    }
}
