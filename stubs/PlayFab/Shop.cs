// Stand-in for the PlayFab client SDK's virtual currency calls (see PlayFab.cs): the server holds each
// player's balances by currency code and changes them as asked.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        /// <summary>Each player's virtual currency balances by code, by player id.</summary>
        internal static readonly Dictionary<string, Dictionary<string, int>> VirtualCurrency = new Dictionary<string, Dictionary<string, int>>();

        internal static Dictionary<string, int> CurrencyOf(string playerId)
        {
            Dictionary<string, int> balances;
            if (!VirtualCurrency.TryGetValue(playerId, out balances)) VirtualCurrency[playerId] = balances = new Dictionary<string, int>();
            return balances;
        }

        internal static ModifyUserVirtualCurrencyResult ChangeCurrency(string player, string code, int change)
        {
            var balances = CurrencyOf(player);
            int balance;
            balances.TryGetValue(code, out balance);
            balances[code] = balance + change;
            return new ModifyUserVirtualCurrencyResult { PlayFabId = player, VirtualCurrency = code, BalanceChange = change, Balance = balance + change };
        }
    }

    public static partial class PlayFabClientAPI
    {
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                var result = PlayFabServer.ChangeCurrency(player, request.VirtualCurrency, request.Amount);
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>Refused when the balance is lower than the amount.</summary>
        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                int balance;
                PlayFabServer.CurrencyOf(player).TryGetValue(request.VirtualCurrency, out balance);
                if (balance < request.Amount)
                {
                    errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.Unknown, ErrorMessage = "InsufficientFunds" });
                    return;
                }
                var result = PlayFabServer.ChangeCurrency(player, request.VirtualCurrency, -request.Amount);
                resultCallback?.Invoke(result);
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class SubtractUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string PlayFabId;
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }
}
