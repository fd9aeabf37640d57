using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Program
    {
        /// <summary>What the main screen shows of the player: name, level and XP, coins, crowns and league.</summary>
        private static void LogPlayer()
        {
            var playfab = PlayfabManager.Instance;
            var leagues = MultiplayerLeaguesManager.Instance;
            Debug.Log("Player: " + playfab.PlayerName + ", level " + playfab.Player.Level + " (XP " + playfab.Player.XP + "), coins " + Currency.Instance.Coins
                + ", crowns " + playfab.Crowns + ", league " + leagues.Seasons[leagues.GetLeagueIndexByCrowns(playfab.Crowns)].SeasonName);
        }

        /// <summary>
        /// --server: opens each chest slot that holds a chest, as a player would: Open, then in the
        /// speed-up window Unlock and, tapped again, the video (the ad plays to its end at once) until
        /// the unlock is over, and Claim in the claim window; then upgrades the attacker (UpgradeAttacker).
        /// </summary>
        private static void ClaimChests()
        {
            Engine.RunFrames(60);
            foreach (var slot in Object.FindObjectsOfType<LinkedChestTimer>().OrderBy(s => s.SlotIndex).Where(s => s.ChestGO.activeSelf).ToList())
            {
                long coins = Currency.Instance.Coins;
                ClaimBriefcaseWindowController claim = null;
                for (int tap = 0; tap < 5 && claim == null; tap++)
                {
                    var button = new[] { slot.ClaimButton, slot.OpenButton, slot.SkipButton }.FirstOrDefault(b => b.gameObject.activeSelf);
                    if (button == null || !button.Click())
                        break;
                    Engine.RunFrames(10);
                    var speedup = Game.WindowMgr.FocusWindowDetail?.WindowController as ChestSlotSpeedupWindowController;
                    if (speedup != null && (speedup.UnlockButton.gameObject.activeSelf ? speedup.UnlockButton : speedup.VideoButton).Click())
                        Engine.RunFrames(30);
                    claim = Game.WindowMgr.FocusWindowDetail?.WindowController as ClaimBriefcaseWindowController;
                }
                if (claim != null && claim.ClaimButton.Click())
                    Engine.RunFrames(30);
                Debug.Log("Chest slot " + slot.SlotIndex + ": " + (claim != null ? "claimed, coins " + coins + " -> " + Currency.Instance.Coins : "not claimed"));
            }
            UpgradeAttacker();
        }

        /// <summary>
        /// Taps the Album button, the team's attacker and its Upgrade button and, in the upgrade window,
        /// Upgrade when the copies and coins are there; the player gets the upgrade's XP.
        /// </summary>
        private static void UpgradeAttacker()
        {
            GameObject.Find(ScreenIDs.ALBUM_SCREEN).GetComponent<Button>().Click();
            Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 300);
            var card = ((AlbumScreenController)Game.ScreenMgr.ActiveSceneController).TeamController.AttackerSlot.AttachedCard;
            card.View.Button.Click();
            card.View.UpgradeButton.Click();
            var upgrade = Game.WindowMgr.FocusWindowDetail?.WindowController as UpgradeCardController;
            bool upgraded = upgrade != null && upgrade.Upgradebutton.Click();
            Debug.Log("Album: " + card.LinkedCardID + (upgraded ? " upgraded to level " + Assets.Scripts.Objects.LeveledCards.Card.GetCachedCard(card.LinkedCardID).Data.Level : " not upgraded"));
            while (Game.WindowMgr.FocusWindowDetail != null)
            {
                Engine.RunFrames(60);
                Input.ReleaseKey(KeyCode.Escape);
            }
            Engine.RunFrames(60);
            LogPlayer();
        }
    }
}
