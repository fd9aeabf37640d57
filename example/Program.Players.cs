using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Historyboard;
using Assets.Scripts.Windows.Leaderboard;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// --players: other players on the same server. Before the game boots, two other players sign in
    /// from other countries and each sends a league result as the game does; the server then holds a
    /// clan (a shared group, as its clan scripts would write it) of the player and them. After the
    /// match, the start taps the leaderboard (every row, and the country board), the match history,
    /// the clan on the main screen and the server's offer, as a player would, and logs what they show.
    /// --location CC: the country the server finds for the player (the stand-in's setting).
    /// </summary>
    public static partial class Program
    {
        private static void SignInOtherPlayers(string[] args)
        {
            if (Option(args, "--location") != null)
                PlayFabServer.Location = (CountryCode)Enum.Parse(typeof(CountryCode), Option(args, "--location"));
            if (!args.Contains("--players"))
                return;
            var home = PlayFabServer.Location;
            var members = new List<string>();
            foreach (var other in new[] { CountryCode.BR, CountryCode.SE })
            {
                PlayFabServer.Location = other;
                string id = SignIn("Player-" + other);
                members.Add(id);
                var result = new Dictionary<string, object>
                {
                    { "OpponentId", members[0] }, { "OpponentLostCards", 3 }, { "PlayerLostCards", 1 },
                    { "Won", true }, { "Revenge", false }, { "Tournament", false }
                };
                bool sent = false;
                PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = "TmpMatchResult", FunctionParameter = result }, r => sent = true, null);
                Engine.RunUntil(() => sent, 10);
                Debug.Log("Players: " + id + " signed in from " + other + " and sent a league result");
            }
            PlayFabServer.Location = home;
            string me = SignIn(SystemInfo.deviceUniqueIdentifier);
            members.Insert(0, me);
            PlayFabServer.SetSharedGroup("Clan-" + me, members, new Dictionary<string, string>
            {
                { "Settings", "{\"ClanID\":\"Clan-" + me + "\",\"ClanName\":\"Lions\",\"ClanMaxMembers\":20,\"ClanFlag\":200000102,\"Private\":false,\"Owner\":\"" + me + "\",\"CrownLimit\":0}" }
            });
            Debug.Log("Players: clan Lions held for " + string.Join(", ", members));
        }

        private static string SignIn(string customId)
        {
            string id = null;
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true }, r => id = r.PlayFabId, null);
            Engine.RunUntil(() => id != null, 10);
            return id;
        }

        /// <summary>Taps the boards, the history, the clan and the server's offer, and logs what each shows.</summary>
        private static void ShowPlayers()
        {
            Tap("ButtonLeaderboard");
            foreach (var list in UnityEngine.Object.FindObjectsOfType<LeaderboardList>())
                foreach (var row in list.GetComponentsInChildren<LeaderboardEntryDisplay>())
                    Debug.Log("Board " + list.Board + ": #" + row.PositionNumber.text + " " + row.NameText.text + (row.Country.sprite != null ? " (flag) " : " ") + row.CrownsNumber.text);
            foreach (var entry in Leaderboards.Instance.Global.Entries)
                Debug.Log("Board Global entry: " + entry.PlayFabId + " from " + entry.Profile.Locations[0].CountryCode);

            Tap("ButtonMatchHistory");
            var rows = UnityEngine.Object.FindObjectOfType<HistoryboardList>().GetComponentsInChildren<HistoryboardEntryDisplay>();
            foreach (var row in rows)
                Debug.Log("History: " + row.FirstNameText.text + " - " + row.SecondNameText.text + " " + row.SecondFlagText.text + " " + row.CrownsNumber.text
                    + (row.Victory.gameObject.activeSelf ? " victory" : " defeat") + (row.RevengeButton.gameObject.activeSelf ? ", revenge for " + row.RevengeNumber.text : ""));
            Tap(null);

            var clan = UnityEngine.Object.FindObjectOfType<ClanDisplay>();
            Debug.Log("Clan: " + (clan.Panel.activeSelf ? clan.ClanName.text + ", badge " + clan.Badge.GetHash() + ", members " + clan.MemberNames.text.Replace("\n", ", ")
                + ", " + clan.GetComponentsInChildren<FlagDisplayMember>().Count(f => f.FlagImage.sprite != null) + " flags of "
                + string.Join(" ", PlayfabManager.Instance.Clan.MembersInfo.Select(p => p.Locations[0].CountryCode)) : "none"));

            Debug.Log("Subscriptions on offer: " + string.Join(", ", SubscriptionsManager.Instance.Subscriptions.Select(sub => sub.ID + " (" + sub.NumOfDays + " days)")));
            Tap("ServerOfferButton");
            var offer = Game.WindowMgr.FocusWindowDetail != null ? Game.WindowMgr.FocusWindowDetail.WindowController as ServerSpecialOfferWindowController : null;
            if (offer == null)
                return;
            Debug.Log("Server offer: " + offer.OfferDisplay.MultiplierVal.text + " for " + offer.OfferDisplay.DayDuration.text + " days, "
                + offer.OfferDisplay.Price.ValueText.text + " diamonds, " + offer.TimeText.text + " left");
            offer.BuyButton.Click();
            Engine.RunFrames(30);
            Debug.Log("Server offer after Buy: coins multiplier x" + GlobalData.ApplicationData.CoinsMultiplier + ", diamonds " + Currency.Instance.GetCurrency(CurrencyID.Diamonds)
                + ", offers left " + ServerSpecialOfferManager.Instance.AvailableOffers.Count);
            Tap(null);
        }

        /// <summary>Closes the open windows with the back key, then taps the named button.</summary>
        private static void Tap(string name)
        {
            Engine.RunFrames(30);
            while (Game.WindowMgr.FocusWindowDetail != null)
            {
                Input.ReleaseKey(KeyCode.Escape);
                Engine.RunFrames(20);
            }
            if (name != null && GameObject.Find(name).GetComponent<Button>().Click())
                Engine.RunFrames(30);
        }
    }
}
