using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Purchasing;
using DorlaVia.Timer;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>
        /// --chests: the main screen's chests and timers as a player meets them: the skull count after
        /// its clip, the period's free chest, the chest won unlocked in its slot, sped up by a video and
        /// claimed with the back key (what its windows show logged), the coin multiplier and instant
        /// chests tapped in the shop (the store answers unpaid), then a wait on the main screen until the
        /// free chest's time has run out (the clock moved from outside, with libfaketime) and that chest
        /// opened.
        /// </summary>
        private static void Chests()
        {
            Debug.Log("Chests: timer manager " + TimerManager.Instance.GetType().Name + ", server offer timers " + (PSLTimerManager.ServerSpecialOfferTimersRef != null ? "held" : "missing"));
            var skull = Object.FindObjectOfType<SkullChestTimer>();
            Debug.Log("Chests: skull chest shows " + skull.SkullCountText.text + ", " + GlobalData.StatsData.ChestSkulls + " skulls saved");
            Engine.RunFrames(60);
            Debug.Log("Chests: skull chest shows " + skull.SkullCountText.text + " after its clip");

            var free = Object.FindObjectOfType<FreeChestTimer>();
            OpenFreeChest(free);

            var slot = Object.FindObjectsOfType<LinkedChestTimer>().OrderBy(s => s.SlotIndex).FirstOrDefault(s => s.OpenButton.gameObject.activeSelf);
            if (slot != null && slot.OpenButton.Click() && Shows("speed-up window", Focused<ChestSlotSpeedupWindowController>().Contents)
                && Focused<ChestSlotSpeedupWindowController>().UnlockButton.Click())
            {
                Engine.RunFrames(2);
                Debug.Log("Chests: slot " + slot.SlotIndex + " unlocking, " + slot.TimerText.text + " left");
                if (slot.SkipButton.Click() && Focused<ChestSlotSpeedupWindowController>().VideoButton.Click())
                    Claim("slot " + slot.SlotIndex + " sped up by a video", true);
                Engine.RunFrames(5);
                Debug.Log("Chests: slot " + slot.SlotIndex + " holds " + GlobalData.TruhlyData.GetTruhla(slot.SlotIndex).ChestID + (slot.OpenButton.gameObject.activeSelf ? ", its chest can be opened again" : ", empty"));
            }
            else
                Debug.Log("Chests: no chest in a slot to unlock");

            foreach (var product in new[] { "coin_multiplier", "instant_chests" })
            {
                GameObject.Find("ShopButton").GetComponent<Button>().Click();
                Engine.RunFrames(30);
                var shop = Focused<NewShopWindowController>();
                if (product == "instant_chests")
                    shop.TabButtons[(int)NewShopWindowController.Tab.Chests].Button.Click();
                var button = shop.GetComponentsInChildren<PurchaseButton>().First(b => b.ProductID == product);
                button.GetComponent<Button>().Click();
                Engine.RunFrames(30);
                Debug.Log("Chests: purchase of " + product + " pressed; coin multiplier " + Object.FindObjectOfType<CoinMultiplierTimer>().State + ", instant chests " + Object.FindObjectOfType<InstantChestsTimer>().State);
                Input.ReleaseKey(KeyCode.Escape);
                Engine.RunFrames(30);
            }

            Debug.Log("Chests: free chest waits " + free.TimerText.text + " for the period's end");
            if (Engine.RunUntil(() => !free.TimerDisplay.activeSelf, 18000))
                OpenFreeChest(free);
            else
                Debug.Log("Chests: the free chest is not ready (the clock did not move)");
        }

        /// <summary>Taps the free chest when it is ready and claims what it holds.</summary>
        private static void OpenFreeChest(FreeChestTimer free)
        {
            if (free.TimerDisplay.activeSelf || !free.OpenButton.Click())
                Debug.Log("Chests: free chest not ready, " + free.TimerText.text + " left");
            else
                Claim("free chest");
        }

        /// <summary>Logs what a window's chest contents show (coins and cards by rarity).</summary>
        private static bool Shows(string window, Assets.Scripts.UI.BriefcaseContentsDisplay contents)
        {
            Debug.Log("Chests: the " + window + " shows " + string.Join(", ", new[] { "Coins", "Common", "Rare", "Epic" }.Where(n => contents.transform.Find(n).gameObject.activeSelf)
                .Select(n => n + " " + contents.transform.Find(n + "Amount").GetComponent<TMPro.TextMeshProUGUI>().text)));
            return true;
        }

        /// <summary>Presses the back key on the open claim window; true once it has closed.</summary>
        private static bool BackKey()
        {
            Engine.RunFrames(5);
            Input.ReleaseKey(KeyCode.Escape);
            Engine.RunFrames(5);
            return Focused<ClaimBriefcaseWindowController>() == null;
        }

        private static T Focused<T>() where T : class
        {
            var top = Game.WindowMgr.FocusWindowDetail;
            return top != null ? top.WindowController as T : null;
        }

        /// <summary>Waits for the claim window and taps its Claim button, or presses the back key.</summary>
        private static void Claim(string what, bool backKey = false)
        {
            long coins = Currency.Instance.Coins;
            if (Engine.RunUntil(() => Focused<ClaimBriefcaseWindowController>() != null, 30) && Shows("claim window", Focused<ClaimBriefcaseWindowController>().Contents)
                && (backKey ? BackKey() : Focused<ClaimBriefcaseWindowController>().ClaimButton.Click()))
                Debug.Log("Chests: " + what + (backKey ? " claimed by the back key" : " claimed") + ", coins " + coins + " -> " + Currency.Instance.Coins);
            else
                Debug.Log("Chests: " + what + " not claimed");
        }
    }
}
