/*
 * Applies the answers of server calls to the client. Each public method takes the raw result
 * object, usually a PlayFab.Json.JsonObject but sometimes a JSON string, a list, a bool or an int,
 * and reads the keys it expects. It then updates shared singletons such as PlayfabManager,
 * Currency, ChestManager, WindowManager, Leaderboards, ServerSpecialOfferManager,
 * SubscriptionsManager and GlobalData. Failure keys such as "Fail", "FAIL", "FailID" or "Error"
 * send many handlers to ResyncData, to a failure signal, or to a fresh questboard request.
 * AddChestToPlayer is also called by ClaimDailyReward and ClaimCampaignChest with their nested
 * "Chest" value. No state is kept here; every change goes to those shared objects.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Action = System.Action;
using PlayFab.Json;

using DorlaVia.Utils;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.Scripts.Utils;
using Assets.ExternalAssets.DorlaVia.View.Window;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Check if returned result contains items match with expectations
    /// </summary>
    public class PlayFabResultChecker : MonoBehaviour
    {
        public object SubscriptionManager { get; private set; }

        void Start()
        {

        }

        void Update()
        {

        }

        /// <summary>
        /// Handles the answer to adding virtual currency, which carries "VirtualCurrency" (a
        /// currency code) and "Balance".
        /// </summary>
        public void addUserCurrency(object result)
        {
            object balanceValue;
            object virtualCurrencyValue;

            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            // A "Fail" key logs the server's reason and asks PlayfabManager to resync, and nothing
            // else in the answer is read.
            if (jsonResult.ContainsKey("Fail"))
            {
                Debug.LogError("addUserCurrency fail reason: " + jsonResult["Fail"]);
                PlayfabManager.Instance.ResyncData();
                return;
            }
            jsonResult.TryGetValue("VirtualCurrency", out virtualCurrencyValue);
            jsonResult.TryGetValue("Balance", out balanceValue);
            // Currency codes are resolved through Currency.Instance.Abbreviations. A code that is
            // not found there ends the method with only a warning.
            if (!Currency.Instance.Abbreviations.ContainsKey((string)virtualCurrencyValue))
            {
                Debug.LogWarning("Unknown currency");
                return;
            }
            if (System.Convert.ToInt64(balanceValue) != Currency.Instance.GetCurrency(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[(string)virtualCurrencyValue]))) ;
        }

        public void subtractUserCurrency(object result)
        {
            object balanceValue;
            object virtualCurrencyValue;

            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            jsonResult.TryGetValue("VirtualCurrency", out virtualCurrencyValue);
            jsonResult.TryGetValue("Balance", out balanceValue);
            if (System.Convert.ToInt64(balanceValue) != Currency.Instance.GetCurrency(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[(string)virtualCurrencyValue]))) ;

            // The questboard is requested again after every subtraction answer, whatever balance
            // came back.
            PlayfabManager.Instance.GetQuestboard();
        }

        public void AddUserItemUses(object result)
        {
            object remainingUsesValue;

            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            jsonResult.TryGetValue("RemainingUses", out remainingUsesValue);
        }

        public void GetChest(object result)
        {
            if (result is bool)
                return;

            if (result is string)
            {

            }
        }

        /// <summary>
        /// Handles a chest grant whose "Data" is either a bool or a JSON string. A string is parsed
        /// first as ChestsData. If that yields slot rewards, the whole slot list is replaced and a
        /// timer may start. Otherwise the same string is parsed again as one ChestSlotReward, and
        /// its contents are shown in the claim window. ClaimDailyReward and ClaimCampaignChest pass
        /// their nested "Chest" object here.
        /// </summary>
        public void AddChestToPlayer(object result)
        {
            object responseDataJSON, firstUpdate;

            // A hard cast, so any result that is not a JsonObject throws InvalidCastException
            // here.
            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            // Both values are read before the failure check, and a missing key leaves its variable
            // null.
            jsonResult.TryGetValue("Data", out responseDataJSON);
            jsonResult.TryGetValue("firstUpdate", out firstUpdate);
            if (jsonResult.ContainsKey("Fail"))
            {
                // On failure, any open speedup, daily reward or server special offer window is
                // closed.
                foreach (WindowDetail wd in WindowManager.Instance.OpenedWindows)
                {
                    if (wd.WindowId == WindowID.BriefcaseSpeedup)
                        WindowManager.Instance.CloseWindow(WindowID.BriefcaseSpeedup);
                    if (wd.WindowId == WindowID.DailyRewardWindow)
                        WindowManager.Instance.CloseWindow(WindowID.DailyRewardWindow);
                    if (wd.WindowId == WindowID.ServerSpecialOfferWindow)
                        WindowManager.Instance.CloseWindow(WindowID.ServerSpecialOfferWindow);
                }
                // On failure both the free and the skull chest signals fire, whichever chest was
                // asked for.
                PlayfabManager.Instance.OnFreeChestLoaded.Dispatch();
                PlayfabManager.Instance.OnSkullChestLoaded.Dispatch();
                PlayfabManager.Instance.ResyncData();
                Debug.LogError("AddChestToPlayer return fail: " + jsonResult["Fail"]);
                return;
            }

            // A bool "Data" ends the method with nothing changed. A "Data" of any type other than
            // string also passes through without effect.
            if (responseDataJSON is bool)
                return;

            if (responseDataJSON is string)
            {
                string jsonResponse = (string)responseDataJSON;
                ChestsData chestInfo = JsonUtility.FromJson<ChestsData>(jsonResponse);
                // A non-empty SlotRewards list marks the answer as a full set of chest slots
                // rather than one opened chest.
                if (chestInfo.SlotRewards.Count > 0)
                {
                    // Convert.ToInt32 turns a missing firstUpdate (null) into 0, which still
                    // starts a timer. Only a negative value, for example -1, skips StartTimer.
                    if (System.Convert.ToInt32(firstUpdate) >= 0)
                        PlayfabManager.Instance.StartTimer(System.Convert.ToInt32(firstUpdate));
                    // The server's slot list replaces ChestManager's list as a whole before
                    // AddChestsToSlots(true) places the chests.
                    ChestManager.Instance.SlotRewards = chestInfo.SlotRewards;
                    ChestManager.Instance.AddChestsToSlots(true);
                    return;
                }

                // This is the single-chest form of the same JSON string, holding currency and card
                // entries with string IDs.
                ChestSlotReward chestInfoReward = JsonUtility.FromJson<ChestSlotReward>(jsonResponse);
                List<CurrencyAmount> currs = new List<CurrencyAmount>();
                List<CardAmount> cards = new List<CardAmount>();
                // Each currency ID goes from server code to save ID through Abbreviations, then to
                // CurrencyID through SaveIDtoID.
                foreach (ChestSlotReward.ServerSlotReward sr in chestInfoReward.Currs)
                    CurrencyAmount.AddCurrencyAmount(ref currs, CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[sr.ID]), sr.Amount);
                foreach (ChestSlotReward.ServerSlotReward sr in chestInfoReward.Cards)
                    CardAmount.AddCardAmount(ref cards, CardDef.StringToID(sr.ID), sr.Amount);
                // Only the signal that matches the opened chest type fires, and other chest IDs
                // fire neither signal.
                if (chestInfoReward.ChestId == ChestID.Free)
                    PlayfabManager.Instance.OnFreeChestLoaded.Dispatch();
                if (chestInfoReward.ChestId == ChestID.Skull)
                    PlayfabManager.Instance.OnSkullChestLoaded.Dispatch();
                foreach (WindowDetail wd in WindowManager.Instance.OpenedWindows)
                {
                    if (wd.WindowId == WindowID.BriefcaseSpeedup)
                        WindowManager.Instance.CloseWindow(WindowID.BriefcaseSpeedup);
                    if (wd.WindowId == WindowID.DailyRewardWindow)
                        WindowManager.Instance.CloseWindow(WindowID.DailyRewardWindow);
                    if (wd.WindowId == WindowID.ServerSpecialOfferWindow)
                        WindowManager.Instance.CloseWindow(WindowID.ServerSpecialOfferWindow);
                }
                // The claim window receives the chest ID, the collected currencies and cards, and
                // the gift, with the secondary ID always Undefined.
                WindowManager.Instance.OpenWindow(WindowID.ClaimBriefcaseWindow, null, new ClaimChestParams(chestInfoReward.ChestId, ChestSecondaryID.Undefined, currs, cards, chestInfoReward.Gift));
                return;
            }
        }

        /// <summary>
        /// Turns the server's zero-based "Slot" into a slot name: for example, 0 becomes "Slot1".
        /// It then asks PlayfabManager to open that chest, passing false. Results that are not
        /// JsonObjects, or that lack "Slot", are ignored.
        /// </summary>
        public void SkipSlotChest(object result)
        {
            if (result != null)
            {
                object slotIndex;
                if (result is PlayFab.Json.JsonObject jsonResult && jsonResult.TryGetValue("Slot", out slotIndex))
                {
                    int slotId = System.Convert.ToInt32(slotIndex) + 1;
                    string slotName = "Slot" + slotId;
                    PlayfabManager.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID(slotName), false);
                }
            }
        }

        /// <summary>
        /// Uses the same zero-based to one-based mapping as SkipSlotChest: for example, Slot 2
        /// becomes "Slot3". It removes that slot's reward and clears TruhlyData entry 3, so both
        /// stores use the one-based index.
        /// </summary>
        public void OpenChest(object result)
        {
            if (result != null)
            {
                object slotIndex;
                if (result is PlayFab.Json.JsonObject jsonResult && jsonResult.TryGetValue("Slot", out slotIndex))
                {
                    int rawIndex = System.Convert.ToInt32(slotIndex);
                    string slotName = "Slot" + (rawIndex + 1);
                    ChestManager.Instance.RemoveSlotReward(ChestIDUtils.ChestSlotStringToID(slotName));
                    GlobalData.TruhlyData.ClearTruhlu(rawIndex + 1);
                }
            }
        }

        public void GetClansToJoin(object result)
        {
            List<ClanSimpleData> clansList = ClanSimpleData.ParseJSONClansTable((PlayFab.Json.JsonObject)result);
        }

        /// <summary>
        /// Reports the creation result on OnTryClanCreated, checking keys in order. "FailID" sends
        /// its own code, "Fail" sends -1, and "ClanSettings" sends 0. An answer with none of these
        /// keys dispatches nothing.
        /// </summary>
        public void CreateClan(object result)
        {
            if (result != null)
            {
                if (result is PlayFab.Json.JsonObject jsonResult)
                {
                    object errCode, errText;
                    if (jsonResult.TryGetValue("FailID", out errCode))
                        PlayfabManager.Instance.OnTryClanCreated.Dispatch(System.Convert.ToInt32(errCode));
                    else if (jsonResult.TryGetValue("Fail", out errText))
                        PlayfabManager.Instance.OnTryClanCreated.Dispatch(-1);
                    else if (jsonResult.TryGetValue("ClanSettings", out errText))
                    {
                        // The new clan settings are parsed before the success code is dispatched,
                        // so they are already in place when listeners receive 0.
                        PlayfabManager.Instance.ParseCreatedClanSettings(System.Convert.ToString(errText));
                        PlayfabManager.Instance.OnTryClanCreated.Dispatch(0);
                    }
                }
            }
        }

        public void DeleteClan(object result)
        {

        }

        public void AddMemberToOwnClan(object result)
        {

        }

        /// <summary>
        /// Uses the same failure codes as CreateClan on OnMemberAddToClan ("FailID" value, or -1
        /// for "Fail"). A successful answer dispatches nothing from here.
        /// </summary>
        public void AddMemberToClan(object result)
        {
            if (result != null)
            {
                if (result is PlayFab.Json.JsonObject jsonResult)
                {
                    object errCode, errText;
                    if (jsonResult.TryGetValue("FailID", out errCode))
                        PlayfabManager.Instance.OnMemberAddToClan.Dispatch(System.Convert.ToInt32(errCode));
                    else if (jsonResult.TryGetValue("Fail", out errText))
                        PlayfabManager.Instance.OnMemberAddToClan.Dispatch(-1);
                }
            }
        }

        public void RemoveMemberFromOwnClan(object result)
        {

        }

        public void RemoveChestEntry(object result)
        {
        }

        public void AddChestTimestamp(object result)
        {
        }

        /// <summary>
        /// Any non-null result is cast straight to JsonObject and handed to ParseDailyData, so
        /// another type throws here.
        /// </summary>
        public void ResetDailyData(object result)
        {
            if (result != null)
            {
                PlayfabManager.Instance.ParseDailyData((PlayFab.Json.JsonObject)result);
            }
        }

        /// <summary>
        /// Handles the start of a new period. A "FAIL" key (upper case here) carries a value that
        /// goes to RechargeTimeSet instead of resetting anything. Otherwise energy is granted, the
        /// per-period offer counters are reset and saved, and the period data is parsed.
        /// "Questboard" is applied in either case.
        /// </summary>
        public void ResetPeriodData(object result)
        {
            if (result != null)
            {
                PlayFab.Json.JsonObject jsonResult = result as PlayFab.Json.JsonObject;
                if (jsonResult != null)
                {
                    if (jsonResult.ContainsKey("FAIL"))
                    {
                        PlayfabManager.Instance.RechargeTimeSet(jsonResult["FAIL"]);
                    }
                    else
                    {
                        // A missing "Energy" key counts as 0, and only a positive amount is added
                        // to local currency.
                        var energy = jsonResult.ContainsKey("Energy") ? Convert.ToInt32(jsonResult["Energy"]) : 0;
                        if (energy > 0)
                        {
                            Currency.Instance.AddCurrencyLocal(CurrencyID.Energy, energy);
                        }
                        // The video-ad and free-card counters are reset, then persisted by the
                        // ApplicationDS.Save call that follows.
                        GlobalData.ApplicationData.UsedVideoAdCardOffer = 0;
                        GlobalData.ApplicationData.MaxUseVideoAdCardOffer = 1;
                        GlobalData.ApplicationData.FreeCardGot = false;
                        GlobalData.ApplicationData.FreeRareCardGot = false;
                        GlobalData.ApplicationData.SingleOfferVideosUsed = 0;
                        GlobalData.ApplicationDS.Save();
                        // A new period brings its free chest.
                        GlobalData.ApplicationDataLoaded.FreeChestReady = true;
                        // The period data is parsed with version 0u.
                        PlayfabManager.Instance.ParsePeriodData(jsonResult, 0u);
                    }

                    if (jsonResult.ContainsKey("Questboard"))
                        PlayfabManager.Instance.SetQuestboard(System.Convert.ToString(jsonResult["Questboard"]));
                }
            }
        }

        public void ResetOnlyCardsOffer(object result)
        {
            if (result != null)
            {
                PlayFab.Json.JsonObject jsonResult = result as PlayFab.Json.JsonObject;
                if (jsonResult != null)
                {
                    // The || short-circuits, so a missing "Cards" key logs the error without
                    // calling SetCardOffer. SetCardOffer returning false also logs it.
                    if (!jsonResult.ContainsKey("Cards") || !PlayfabManager.Instance.SetCardOffer(jsonResult["Cards"]))
                        Debug.LogError("Cannot load cards offer");
                }
            }
        }

        public void DebugPurchaseItem(object result)
        {
            // The result is not read, and a reconnect is always started.
            PlayfabManager.Instance.Reconnect();
        }

        public void UseVideoAdDouble(object result)
        {
        }

        public void AddUserItemsUses(object result)
        {

        }

        /// <summary>
        /// Accepts either a JsonObject or a JSON string, which is deserialized into one. A null, an
        /// unparsable type or a "FAIL" key changes nothing.
        /// </summary>
        public void GetTitleDataAB(object result)
        {
            PlayFab.Json.JsonObject jsonResult = result as PlayFab.Json.JsonObject;
            if (jsonResult == null)
            {
                string strResult = result as string;
                if (strResult != null)
                {
                    jsonResult = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(strResult);
                }
            }

            if (jsonResult == null || jsonResult.ContainsKey("FAIL"))
            {
                return;
            }

            if (jsonResult.ContainsKey("SubsNumOfDays"))
            {
                // The day count is stored on SubscriptionsManager before ABTestFilterSubscriptions
                // runs, so the filter uses the new value.
                int SubsNumOfDays = Convert.ToInt32(jsonResult["SubsNumOfDays"]);
                SubscriptionsManager.Instance.ABTestFilterOnlySubsWithNumOfDays = SubsNumOfDays;
                SubscriptionsManager.Instance.ABTestFilterSubscriptions();
            }
        }

        /// <summary>
        /// A "valid" value of false means the server's free card count differs from the client's.
        /// The server sync window then opens with that context, and OnResyncDataDone runs when it
        /// is done. The questboard is requested in every case, even for a null result.
        /// </summary>
        public void BuyCardSpecialOffer(object result)
        {
            if (result != null)
            {
                object isValid;
                PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
                jsonResult.TryGetValue("valid", out isValid);
                if (!(bool)isValid)
                {
                    WindowMgr.OpenWindow(WindowID.ServerSyncWindow, null, PlayfabManager.DataResyncContext.FreeCardsCountMismatch, OnResyncDataDone);
                }
            }
            PlayfabManager.Instance.GetQuestboard();
        }

        /// <summary>
        /// Closes every window at once, then switches to the main screen.
        /// </summary>
        private void OnResyncDataDone(WindowDetail wd, object context)
        {
            WindowMgr.CloseAllWindowsImmediately();
            ScreenMgr.ChangeScreen(Assets.Scripts.Core.View.Screen.ScreenIDs.MAIN_SCREEN);
        }


        /// <summary>
        /// The result is not read, and only a questboard refresh is requested.
        /// </summary>
        public void TmpMatchCoins(object result)
        {
            PlayfabManager.Instance.GetQuestboard();
        }

        /// <summary>
        /// Checks a card upgrade answer against the cached card. The questboard refresh is
        /// requested first, even when the result is null. An "Error" key is logged and triggers a
        /// resync. Otherwise, a mismatch between the server's level or count and the local card
        /// only logs a warning; the local card is not corrected.
        /// </summary>
        public void UpgradeCard(object result)
        {
            PlayfabManager.Instance.GetQuestboard();

            if (result == null)
            {
                Debug.LogWarning("Card after upgrade not in invetory");
                return;
            }
            object error;
            object itemIdValue;
            object customData;
            object remainingUsesValue;
            int currLvl = 0;
            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            jsonResult.TryGetValue("Error", out error);
            if (error != null)
            {
                Debug.LogError(error);
                PlayfabManager.Instance.ResyncData();
            }
            else
            {
                bool valid = jsonResult.TryGetValue("ItemId", out itemIdValue);
                // Both lookups always run because &= does not short-circuit, and both keys must
                // exist.
                valid &= jsonResult.TryGetValue("RemainingUses", out remainingUsesValue);
                if (!valid)
                {
                    Debug.LogWarning("Card after upgrade not match");
                    return;
                }
                int currQuantity = System.Convert.ToInt32(remainingUsesValue);
                string CardSaveID = itemIdValue as string;
                jsonResult.TryGetValue("CustomData", out customData);
                // A "CustomData" object without "lvl" counts as level 1. A missing "CustomData"
                // leaves currLvl at 0, which matches no upgraded card.
                if (customData != null)
                {
                    PlayFab.Json.JsonObject cardCustomData = customData as PlayFab.Json.JsonObject;
                    if (cardCustomData != null && cardCustomData.ContainsKey("lvl"))
                    {
                        currLvl = System.Convert.ToInt32(cardCustomData["lvl"]);
                    }
                    else
                    {
                        currLvl = 1;
                    }
                }
                Card card = Card.GetCachedCard(CardSaveID);
                // For example, server level 3 with 5 remaining uses against a cached level 3 card
                // owning 4 copies gives the warning.
                if (card.Data.Level != currLvl || card.Data.NumOfCardsOwned != currQuantity)
                {
                    Debug.LogWarning("Card after upgrade not match");
                    return;
                }
            }
        }

        public void ReportDataResync(object result)
        {

        }

        /// <summary>
        /// Applies a match result. The player and global leaderboards are always refreshed, and the
        /// presence of "MPPoints" selects the multiplayer branch. The catch blocks log only the
        /// three listed exception types, and changes made before the exception stay in place.
        /// </summary>
        public void TmpMatchResult(object result)
        {
            try
            {
                PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
                Leaderboards.Instance.Player.UpdateFromServer();
                Leaderboards.Instance.Global.UpdateFromServer();
                bool wasVictory = System.Convert.ToBoolean(jsonResult["Won"]);
                if (jsonResult.ContainsKey("MPPoints"))
                {
                    int newMPPts = System.Convert.ToInt32(jsonResult["MPPoints"]);
                    // In the multiplayer branch, "MPPoints" becomes the player's Crowns, and all
                    // five point and position keys must be present.
                    PlayfabManager.Instance.Crowns = newMPPts;
                    int ownPts = System.Convert.ToInt32(jsonResult["OrigOwnPts"]);
                    int oppPts = System.Convert.ToInt32(jsonResult["OrigOppPts"]);
                    int diffPts = System.Convert.ToInt32(jsonResult["DiffPts"]);
                    int winnerPos = System.Convert.ToInt32(jsonResult["WinnerP"]);
                    int loserPos = System.Convert.ToInt32(jsonResult["LoserP"]);

                    PlayfabManager.Instance.LastMatchResults =
                    new MatchResults(ownPts, oppPts, diffPts, wasVictory, winnerPos, loserPos);
                    // The current position is copied to LastPlayerPosition before the next
                    // opponent team is requested.
                    PlayfabManager.Instance.LastPlayerPosition = PlayfabManager.Instance.PlayerPosition;
                    PlayfabManager.Instance.GetOpponentTeam();
                }
                else // Tournament
                {
                    // In the tournament branch, the own and opponent points are stored as -1 and
                    // the positions as 0, with "tokenDiff" as the point change.
                    int tournamentPtsChange = System.Convert.ToInt32(jsonResult["tokenDiff"]);
                    Leaderboards.Instance.TournamentMonthly.UpdateFromServer();
                    Leaderboards.Instance.TournamentWeekly.UpdateFromServer();
                    Leaderboards.Instance.TournamentDaily.UpdateFromServer();

                    PlayfabManager.Instance.LastMatchResults =
                    new MatchResults(-1, -1, tournamentPtsChange, wasVictory, 0, 0);
                    PlayfabManager.Instance.GetQuestboard();
                    // The daily tournament match count is overwritten with the server's count
                    // rather than incremented.
                    GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = System.Convert.ToInt32(jsonResult["dailyMatches"]);
                    PlayfabManager.Instance.GetTournamentOpponent();
                }

                // Streaks are updated after either branch, and only when the key is present.
                if (jsonResult.ContainsKey("WinningStreak"))
                    PlayfabManager.Instance.Player.WinningStreak = System.Convert.ToInt32(jsonResult["WinningStreak"]);
                if (jsonResult.ContainsKey("LosingStreak"))
                    PlayfabManager.Instance.Player.LosingStreak = System.Convert.ToInt32(jsonResult["LosingStreak"]);
            }
            catch (ArgumentNullException e)
            {
                Debug.LogError(e);
            }
            catch (NullReferenceException e)
            {
                Debug.LogError(e);
            }
            catch (InvalidCastException e)
            {
                Debug.LogError(e);
            }
        }

        public void BossFix(object result)
        {

        }

        /// <summary>
        /// Works like TmpMatchResult's multiplayer branch, except that "OrigOppPts" and "LoserP"
        /// are optional and default to 0. It has no tournament branch, so an answer without
        /// "MPPoints" only refreshes leaderboards and streaks.
        /// </summary>
        public void BossMatchResult(object result)
        {
            try
            {
                PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
                Leaderboards.Instance.Player.UpdateFromServer();
                Leaderboards.Instance.Global.UpdateFromServer();
                bool wasVictory = System.Convert.ToBoolean(jsonResult["Won"]);
                if (jsonResult.ContainsKey("MPPoints"))
                {
                    int newMPPts = System.Convert.ToInt32(jsonResult["MPPoints"]);
                    bool victory = System.Convert.ToBoolean(jsonResult["Won"]);
                    PlayfabManager.Instance.Crowns = newMPPts;
                    int ownPts = System.Convert.ToInt32(jsonResult["OrigOwnPts"]);
                    int oppPts = 0;
                    if (jsonResult.ContainsKey("OrigOppPts"))
                        oppPts = System.Convert.ToInt32(jsonResult["OrigOppPts"]);

                    int diffPts = System.Convert.ToInt32(jsonResult["DiffPts"]);
                    int winnerPos = System.Convert.ToInt32(jsonResult["WinnerP"]);
                    int loserPos = 0;
                    if (jsonResult.ContainsKey("LoserP"))
                        loserPos = System.Convert.ToInt32(jsonResult["LoserP"]);

                    PlayfabManager.Instance.LastMatchResults =
                    new MatchResults(ownPts, oppPts, diffPts, wasVictory, winnerPos, loserPos);
                    PlayfabManager.Instance.LastPlayerPosition = PlayfabManager.Instance.PlayerPosition;
                    PlayfabManager.Instance.GetOpponentTeam();

                    if (victory)
                    {
                        // On a win, the current opponent's PlayfabID is converted to an int and
                        // stored as the last boss killed. A non-numeric ID throws FormatException,
                        // which none of the catch blocks take.
                        PlayfabManager.Instance.Player.LastKilledBoss = System.Convert.ToInt32(MultiplayerData.CurrentOpponent.PlayfabID);
                    }
                }

                if (jsonResult.ContainsKey("WinningStreak"))
                    PlayfabManager.Instance.Player.WinningStreak = System.Convert.ToInt32(jsonResult["WinningStreak"]);
                if (jsonResult.ContainsKey("LosingStreak"))
                    PlayfabManager.Instance.Player.LosingStreak = System.Convert.ToInt32(jsonResult["LosingStreak"]);
            }
            catch (ArgumentNullException e)
            {
                Debug.LogError(e);
            }
            catch (NullReferenceException e)
            {
                Debug.LogError(e);
            }
            catch (InvalidCastException e)
            {
                Debug.LogError(e);
            }
        }

        public void LogUseVideoReward(object result)
        {

        }

        public void TutorialFinished(object result)
        {

        }

        public void TutorialSkip(object result)
        {

        }

        public void SetHistory(object result)
        {

        }

        public void updateRevenge(object result)
        {
        }

        public void SetPlayerAsTournamentWinner(object result)
        {

        }

        /// <summary>
        /// The reward of a finished tournament of the player's ({"type", "rank", "reward"}): its
        /// diamonds are the player's and its result window opens. An answer without a type (no
        /// tournament of the player's has ended) changes nothing.
        /// </summary>
        public void SetTournamentReward(object result)
        {
            var jsonResult = result as PlayFab.Json.JsonObject;
            object type;
            if (jsonResult == null || !jsonResult.TryGetValue("type", out type))
                return;
            // Enum.Parse must match the "type" string to a TournamentType name, and an unknown
            // name throws ArgumentException. "rank" and "reward" must both be present.
            var history = new PlayfabManager.TournamentHistory
            {
                type = (PlayfabManager.TournamentHistory.TournamentType) Enum.Parse(typeof(PlayfabManager.TournamentHistory.TournamentType), (string) type),
                rank = System.Convert.ToInt32(jsonResult["rank"]),
                reward = System.Convert.ToInt32(jsonResult["reward"])
            };
            // The reward is added to local diamonds before the result window opens with the
            // history record.
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, history.reward);
            WindowManager.Instance.OpenWindow(WindowID.TournamentResultWindow, null, history);
        }

        public void DeleteTournamentReward(object result)
        {

        }

        /// <summary>
        /// A missing "DataVersion" only triggers a resync. With a version, the piggy bank data is
        /// parsed under that version and a resync follows anyway. The hard cast throws on a result
        /// that is not a JsonObject, while a null result reaches the null check.
        /// </summary>
        public void ClaimPiggyBank(object result)
        {
            var jsonResult = (PlayFab.Json.JsonObject)result;
            object daVersion;
            if (jsonResult == null || !jsonResult.TryGetValue("DataVersion", out daVersion))
                PlayfabManager.Instance.ResyncData();
            else
            {
                PlayfabManager.Instance.ParsePiggyBankData(jsonResult, System.Convert.ToUInt32(daVersion));
                PlayfabManager.Instance.ResyncData();
            }
        }

        /// <summary>
        /// Works like ClaimPiggyBank, except that a valid answer is parsed without the resync that
        /// follows.
        /// </summary>
        public void DowngradePiggyBank(object result)
        {
            var jsonResult = (PlayFab.Json.JsonObject)result;
            object daVersion;
            if (jsonResult == null || !jsonResult.TryGetValue("DataVersion", out daVersion))
                PlayfabManager.Instance.ResyncData();
            else
                PlayfabManager.Instance.ParsePiggyBankData(jsonResult, System.Convert.ToUInt32(daVersion));
        }

        public void InitializeCountryEntry(object result)
        {

        }

        public void RequestAppUpdateReward(object result)
        {

        }

        public void RequestFBPromoReward(object result)
        {

        }

        public void ClaimFBPromoReward(object result)
        {

        }

        public void RequestInstagramPromoReward(object result)
        {

        }

        public void ClaimInstagramPromoReward(object result)
        {

        }

        public void PigVideoCompleted(object result)
        {
            // Only a boxed int updates the balance. Any other type, including other numeric types,
            // leaves it unchanged.
            if (result is int)
                PiggyBankManager.Instance.Balance = (int)result;
        }

        public void PayFromPriceTable(object result)
        {
        }

        public void UpdateVideoTimestamp(object result)
        {

        }

        /// <summary>
        /// Rebuilds the server special offer list from a JSON array, which is cleared before
        /// anything is added.
        /// </summary>
        public void CheckAvailableOffers(object result)
        {
            if (result != null)
            {
                List<object> jsonResult = result as List<object>;
                if (jsonResult == null)
                    return;
                ServerSpecialOfferManager.Instance.AvailableOffers.Clear();
                for (int i = 0; i < jsonResult.Count; i++)
                {
                    // At most the first two entries are used: for a list of 5, only indices 0 and
                    // 1 are read.
                    if (i > 1)
                        break;
                    PlayFab.Json.JsonObject offerJson = jsonResult[i] as PlayFab.Json.JsonObject;
                    // A non-object entry, or one missing "ID", "type", "timeRemaining" or "price",
                    // ends the whole method. Offers added before it stay, and the timers are not
                    // started. For example, with [valid, no price], one offer remains and no timer
                    // runs.
                    if (offerJson == null)
                        return;

                    object offerId, offerType, timer, price, content, discount, multiplier, multDur;
                    if (!offerJson.TryGetValue("ID", out offerId))
                        return;
                    if (!offerJson.TryGetValue("type", out offerType))
                        return;
                    if (!offerJson.TryGetValue("timeRemaining", out timer))
                        return;
                    if (!offerJson.TryGetValue("price", out price))
                        return;
                    offerJson.TryGetValue("content", out content);
                    offerJson.TryGetValue("discount", out discount);
                    offerJson.TryGetValue("multiplier", out multiplier);
                    offerJson.TryGetValue("effectDuration", out multDur);
                    // The optional "effectDuration", "multiplier" and "discount" default to 0, and
                    // "content" is passed as read, possibly null.
                    ServerSpecialOfferManager.Instance.AvailableOffers.Add(new ServerSpecialOfferManager.ServerSpecialOffer(
                        (string)offerId, (string)offerType, content, Convert.ToInt32(timer), price,
                        multDur != null ? Convert.ToInt32(multDur) : 0, multiplier != null ? Convert.ToInt32(multiplier) : 0,
                        discount != null ? Convert.ToInt32(discount) : 0));
                }
                // The timers start whenever the array was non-empty and the loop finished without
                // returning.
                if (jsonResult.Count > 0)
                    ServerSpecialOfferManager.Instance.StartSpecialOfferTimers();
            }
        }

        /// <summary>
        /// Handles a special offer purchase. "Data" is a chest reward shown as in AddChestToPlayer;
        /// only the special offer window is closed first. Otherwise "NoChestTimers" or
        /// "IncomeMultiplier" are applied, checked in that order, and only one of the three is
        /// used. Here those two arrive as strings, unlike in BuyInstantChests. "offerID" is logged
        /// to Firebase whichever branch ran.
        /// </summary>
        public void BuySpecialOffer(object result)
        {
            if (result is PlayFab.Json.JsonObject jsonResult)
            {
                if (jsonResult.TryGetValue("Data", out var responseData))
                {
                    ChestSlotReward chestInfoReward = JsonUtility.FromJson<ChestSlotReward>((string)responseData);
                    List<CurrencyAmount> currs = new List<CurrencyAmount>();
                    List<CardAmount> cards = new List<CardAmount>();
                    foreach (ChestSlotReward.ServerSlotReward sr in chestInfoReward.Currs)
                        CurrencyAmount.AddCurrencyAmount(ref currs, CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[sr.ID]), sr.Amount);
                    foreach (ChestSlotReward.ServerSlotReward sr in chestInfoReward.Cards)
                        CardAmount.AddCardAmount(ref cards, CardDef.StringToID(sr.ID), sr.Amount);
                    foreach (WindowDetail wd in WindowManager.Instance.OpenedWindows)
                    {
                        if (wd.WindowId == WindowID.ServerSpecialOfferWindow)
                            WindowManager.Instance.CloseWindow(WindowID.ServerSpecialOfferWindow);
                    }
                    WindowManager.Instance.OpenWindow(WindowID.ClaimBriefcaseWindow, null, new ClaimChestParams(chestInfoReward.ChestId, ChestSecondaryID.Undefined, currs, cards, chestInfoReward.Gift));
                }
                else if (jsonResult.TryGetValue("NoChestTimers", out var noChestData))
                {
					// The no-chest timers are parsed with version 0u.
					PlayfabManager.Instance.ParseNoChestTimers((string)noChestData, 0u);
				}
				else if (jsonResult.TryGetValue("IncomeMultiplier", out var incomeData))
				{
					PlayfabManager.Instance.ParseIncomeMultiplier((string)incomeData);
				}
				if (jsonResult.TryGetValue("offerID", out var offerID))
				{
					FirebaseManager.LogServerSpecialOfferBought((string)offerID);
				}
			}
        }

        /// <summary>
        /// The daily reward data is parsed first. A nested "Chest" then goes through
        /// AddChestToPlayer, which expects an object with "Data" and optionally "firstUpdate".
        /// </summary>
        public void ClaimDailyReward(object result)
        {
            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            PlayfabManager.Instance.ParseDailyRewardData(jsonResult);
            if (jsonResult.ContainsKey("Chest"))
                AddChestToPlayer(jsonResult["Chest"]);
        }

		/// <summary>
		/// Only the daily reward data is parsed, and no chest is granted.
		/// </summary>
		public void InitializeDailyReward(object result)
		{
			PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
			PlayfabManager.Instance.ParseDailyRewardData(jsonResult);
		}

		/// <summary>
		/// Both "Id" and "Flag" must be present. The matching quest's claimed state is set to the
		/// inverse of "Flag", and its value is reset to 0. For example, Flag false gives claimed
		/// true. The change signal is dispatched even when no quest has that id. A null result or
		/// missing keys refetch the whole questboard, and a non-null result that is not an object
		/// is ignored.
		/// </summary>
		public void ClaimDailyQuest(object result)
        {
            if (result != null)
            {
                PlayFab.Json.JsonObject jsonResult = result as PlayFab.Json.JsonObject;
                if (jsonResult != null)
                {
                    object IdObj, claimedFlag;
                    if (jsonResult.TryGetValue("Id", out IdObj) && jsonResult.TryGetValue("Flag", out claimedFlag))
                    {
                        PlayfabManager.Quest quest = PlayfabManager.Instance.Qboard.QuestsData.FirstOrDefault(q => q.id == System.Convert.ToString(IdObj));
                        if (quest != null)
                        {
                            quest.claimed = !System.Convert.ToBoolean(claimedFlag);
                            quest.value = 0;
                        }
                        PlayfabManager.Instance.SignalOnQuestboardChanged.Dispatch(System.Convert.ToBoolean(claimedFlag), System.Convert.ToString(IdObj));
                    }
                    else
                    {
                        PlayfabManager.Instance.GetQuestboard();
                    }
                }
            }
            else
            {
                PlayfabManager.Instance.GetQuestboard();
            }

        }

        public void AfterMatchDailyQuestUpdate(object result)
        {

        }

        /// <summary>
        /// Only an "Error" key is acted on, by logging it and resyncing, and any other answer
        /// changes nothing.
        /// </summary>
        public void EvolveCard(object result)
        {
            PlayFab.Json.JsonObject jsonResult = result as PlayFab.Json.JsonObject;
            if (jsonResult != null)
            {
                object error;
                jsonResult.TryGetValue("Error", out error);
                if (error != null)
                {
                    Debug.LogError(error);
                    PlayfabManager.Instance.ResyncData();
                }
            }
        }

        public void onMatchStarting(object result)
        {

        }

        public void onMatchFinished(object result)
        {

        }

        public void BuyVCSingleOffer(object result)
        {

        }

        public void ClaimCrossPromo(object result)
        {

        }

        /// <summary>
        /// Runs AddChestToPlayer with the nested "Chest", then advances the season's
        /// LastRewardClaimed by one (for example, from 2 to 3). The increment happens even when
        /// AddChestToPlayer returned on a "Fail". The "seasonId" must name a known season.
        /// </summary>
        public void ClaimCampaignChest(object result)
        {
            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result;
            if (jsonResult.ContainsKey("Chest"))
            {
                this.AddChestToPlayer(jsonResult["Chest"]);
                string seasonIDToAddChestTo = jsonResult["seasonId"] as string;
                SoccerSeason seasonToAdd = SoccerCampaignsManager.Instance.GetSoccerSeason(seasonIDToAddChestTo);
                seasonToAdd.LastRewardClaimed += 1;
            }
        }

        public void SavePlayerTeamQualityNew(object result)
        {

        }


        /// <summary>
        /// The two keys are checked separately, so one answer can apply both. Here the values are
        /// passed as JsonObjects, and a value of another type arrives as null.
        /// </summary>
        public void BuyInstantChests(object result)
        {
            if (result is PlayFab.Json.JsonObject jsonResult)
            {
                if (jsonResult.TryGetValue("NoChestTimers", out var noChestData))
                {
                    PlayfabManager.Instance.ParseNoChestTimers(noChestData as PlayFab.Json.JsonObject, 0u);
                }
                if (jsonResult.TryGetValue("IncomeMultiplier", out var incomeData))
                {
                    PlayfabManager.Instance.ParseIncomeMultiplier(incomeData as PlayFab.Json.JsonObject);
                }
            }
        }

        /// <summary>
        /// Both "userSubs" and "version" must be present. The version is converted to uint and
        /// passed with the subscription object to ParseSubscribedSubscriptions. The hard cast
        /// throws if "userSubs" is not an object.
        /// </summary>
        public void SubscribeForSubscriptions(object result)
        {
            var jsonResult = result as PlayFab.Json.JsonObject;
            if (jsonResult != null && jsonResult.TryGetValue("userSubs", out var response) && jsonResult.TryGetValue("version", out var version))
            {
                PlayfabManager.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)response, System.Convert.ToUInt32(version));
            }
        }

        /// <summary>
        /// Uses the same handling as SubscribeForSubscriptions: the subscription state in the
        /// answer replaces the client's.
        /// </summary>
        public void ClaimSubscription(object result)
        {
            var jsonResult = result as PlayFab.Json.JsonObject;
            if (jsonResult != null && jsonResult.TryGetValue("userSubs", out var response) && jsonResult.TryGetValue("version", out var version))
            {
                PlayfabManager.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)response, System.Convert.ToUInt32(version));
            }
        }

        /// <summary>
        /// The same parse runs after a cancellation, with the same required keys.
        /// </summary>
        public void CancelSubscription(object result)
        {
            var jsonResult = result as PlayFab.Json.JsonObject;
            if (jsonResult != null && jsonResult.TryGetValue("userSubs", out var response) && jsonResult.TryGetValue("version", out var version))
            {
                PlayfabManager.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)response, System.Convert.ToUInt32(version));
            }
        }

        /// <summary>
        /// The same parse runs after a renewal, and an answer without both keys changes nothing.
        /// </summary>
        public void RenewSubscription(object result)
        {
            var jsonResult = result as PlayFab.Json.JsonObject;
            if (jsonResult != null && jsonResult.TryGetValue("userSubs", out var response) && jsonResult.TryGetValue("version", out var version))
            {
                PlayfabManager.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)response, System.Convert.ToUInt32(version));
            }
        }
    } // class PlayFabResultChecker
} // namespace
