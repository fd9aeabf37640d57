using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Managers;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The chests and daily rewards: their managers and data (src/Resources/Rewards.json), the chest
    /// slots, the free and skull chests and the status timers on the main screen, and their windows.
    /// </summary>
    public static partial class Scenes
    {
        public const string ChestSlotsTimerID = "ChestSlots", DailyTimerID = "DailyReward";

        static partial void AddChestManagers(Transform managers)
        {
            var rewards = DataFile("Rewards.json");
            SoccerCurrency.SoccerInstance.Chests = rewards["Chests"].Select(json =>
            {
                var chest = ScriptableObject.CreateInstance<Chest>();
                JsonConvert.PopulateObject(json.ToString(), chest);
                chest.ChestClosedIcon = Resources.Load<Sprite>("Chests/" + chest.ChestID + "Closed");
                chest.ChestOpenedIcon = Resources.Load<Sprite>("Chests/" + chest.ChestID + "Opened");
                return chest;
            }).ToList();
            Ensure<MobileManager>(managers);
            // The chests' contents show the arena a card comes from against the main campaign's seasons.
            var campaign = UnityEngine.Object.FindObjectOfType<SoccerCampaignsManager>();
            if (campaign != null)
                campaign.IsMainManager = true;

            Make<ChestManager>("ChestManager", c => c.InstantChestsTimer = Make<TimerController>("InstantChestsTimer",
                t => t.TimerID = ChestManager.InstantChestsTimerID, c.transform), managers);
            managers.GetComponent<Game>().DailyRewardsManager = Make<DailyRewardsManager>("DailyRewardsManager", d =>
            {
                d.DailyRewards = rewards["DailyRewards"].ToObject<CurrencyAmount[]>();
                d.DailyTimer = Make<TimerController>("DailyTimer", t => t.TimerID = DailyTimerID, d.transform);
            }, managers);
        }

        static partial void AddChestWindows(List<WindowManager.WindowPrefab> windows, Transform parent)
        {
            windows.Add(Template<ChestSlotSpeedupWindowController>(WindowID.BriefcaseSpeedup, parent, w =>
            {
                w.Contents = Part<BriefcaseContentsDisplay>("Contents", w);
                w.SkipPrice = Part<CurrencyDisplay>("SkipPrice", w);
            }));
            windows.Add(Template<ClaimBriefcaseWindowController>(WindowID.ClaimBriefcaseWindow, parent, w => w.Contents = Part<BriefcaseContentsDisplay>("Contents", w)));
            windows.Add(Template<FreeOfferWindowController>(WindowID.FreeOfferWindow, parent, w => w.Reward = Part<CurrencyDisplay>("Reward", w)));

            var items = new GameObject("DailyRewardItems");
            items.SetActive(false);
            items.transform.SetParent(parent, false);
            windows.Add(Template<DailyRewardsController>(WindowID.DailyRewardWindow, parent, w =>
            {
                w.RewardNormalPrefab = DailyRewardItem("NormalDay", items.transform).gameObject;
                w.RewardSpecialPrefab = DailyRewardItem("SeventhDay", items.transform).gameObject;
                w.ThirtiethDayRewardItem = DailyRewardItem("ThirtiethDay", w.transform);
                w.DoubleValue = Part<CurrencyDisplay>("DoubleValue", w);
            }));
        }

        /// <summary>A window prefab that stays asleep (as a prefab asset does) until the window manager makes it.</summary>
        private static WindowManager.WindowPrefab Template<T>(WindowID id, Transform parent, Action<T> configure) where T : BaseWindowController
        {
            var go = new GameObject(id.ToString());
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var window = go.AddComponent<T>();
            configure(window);
            Fill(window);
            return new WindowManager.WindowPrefab { WindowID = id, Prefab = window };
        }

        private static T Part<T>(string name, Component owner) where T : Component
        {
            return Make<T>(name, null, owner.transform);
        }

        private static DailyRewardItemController DailyRewardItem(string name, Transform parent)
        {
            return Make<DailyRewardItemController>(name, i => i.Reward = Part<CurrencyDisplay>("Reward", i), parent);
        }

        /// <summary>
        /// The chest slots with their shared timer, the free chest (on the offers' period timer), the
        /// skull chest, the free coins, the coin multiplier, instant chests and midnight timers, and
        /// the daily rewards button.
        /// </summary>
        static partial void AddChestMainScreen(Transform screen)
        {
            var slotsTimer = Make<TimerController>("ChestSlotsTimer", t => t.TimerID = ChestSlotsTimerID, screen);
            for (int i = 1; i <= 4; i++)
            {
                int slot = i;
                Make<LinkedChestTimer>("ChestSlot" + slot, l =>
                {
                    l.GroupTimer = slotsTimer;
                    l.SlotIndex = slot;
                    l.UniqueID = "slot" + slot;
                    l.ChestSlotAnimation = Make<ChestSlotAnimation>("NewChest", null, l.transform);
                }, screen);
            }

            Make<FreeChestTimer>("FreeChest", f => f.ChestID = ChestID.Free, screen);

            Make<SkullChestTimer>("SkullChest", s =>
            {
                s.ChestID = ChestID.Skull;
                s.Timer = Make<TimerController>("Timer", null, s.transform);
                // The skull-added clip calls AfterSkullAdded at its end (an animation event).
                s.SkullAdded = Make<SkullAddedAnimation>("SkullAdded", a => a.gameObject.AddComponent<ClipEvent>().Function = "AfterSkullAdded", s.transform);
            }, screen);

            var freeCoins = Make<FreeOfferTimerController>("FreeCoins", f =>
            {
                Populate(f, DataFile("Rewards.json")["FreeCoins"]);
                f.CurrencyText = Part<CurrencyDisplay>("Coins", f);
            }, screen);
            // The collect button also restarts the countdown (its listener set in the inspector).
            freeCoins.GetRewardButton.onClick.AddListener(freeCoins.ResetTimer);

            Make<CoinMultiplierTimer>("CoinMultiplier", null, screen);
            Make<InstantChestsTimer>("InstantChests", null, screen);
            Make<MidnightTimer>("Midnight", null, screen);
            OpenWindowButton("DailyRewardsButton", WindowID.DailyRewardWindow, screen);
        }
    }

    /// <summary>
    /// Unity's part of an animation clip that plays when its object is enabled: at the clip's end
    /// it calls the clip's event function on the object, as an animation event does.
    /// </summary>
    public class ClipEvent : MonoBehaviour
    {
        public string Function;
        public float Length = 1f;

        private void OnEnable()
        {
            StartCoroutine(Play());
        }

        private System.Collections.IEnumerator Play()
        {
            yield return new WaitForSeconds(Length);
            SendMessage(Function, null);
        }
    }
}
