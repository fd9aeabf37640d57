// Stand-in for the PlayFab client SDK (the game's server): not the server. A server that holds what
// the game writes, for one player at a time on this machine, and keeps it in one file in the saved
// data's folder (PlayFabServer.json in Application.persistentDataPath), read at sign-in and written
// after each answer. Each call answers on the next frame, as the SDK answers from its own updater object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode { Success = 0, Unknown = 1, AccountNotFound = 1001, InvalidParams = 1000, NotAuthenticated = 1074, InvalidReceipt = 1079 }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string GenerateErrorReport() { return "PlayFab error " + Error + ": " + ErrorMessage; }
    }

    /// <summary>The server's state: accounts by their custom ID, and what each holds.</summary>
    public static partial class PlayFabServer
    {
        internal static readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
        internal static string CurrentPlayer;
        /// <summary>Each player's data (key/value), by player id.</summary>
        internal static readonly Dictionary<string, Dictionary<string, string>> UserData = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The cloud-script functions whose answers a handler in the game reads, by name: each is built
        /// from the calling player's id, the call's parameter and the data the server holds. Any other
        /// function answers nothing (null).
        /// </summary>
        internal static readonly Dictionary<string, Func<string, object, object>> Functions = new Dictionary<string, Func<string, object, object>>
        {
            { "GetOpponentTeam", GetOpponentTeam },
        };

        // Each area's file (stubs/PlayFab/<Area>.cs) adds the functions whose answers its handlers read.
        static PlayFabServer()
        {
            AddMatchFunctions();
            AddCampaignFunctions();
            AddAlbumFunctions();
            AddChestFunctions();
            AddShopFunctions();
            AddLeaderboardFunctions();
        }

        static partial void AddMatchFunctions();
        static partial void AddCampaignFunctions();
        static partial void AddAlbumFunctions();
        static partial void AddChestFunctions();
        static partial void AddShopFunctions();
        static partial void AddLeaderboardFunctions();

        /// <summary>
        /// Forgets what it holds in memory, as a new server process: the next sign-in reads the data
        /// folder's file, if there is one.
        /// </summary>
        public static void Reset() { foreach (var store in Stores()) store.Value.Clear(); AcceptedReceipts = 0; CurrentPlayer = null; Updater.Pending.Clear(); loadedFrom = null; }

        /// <summary>The folder whose file the server holds; null before the first sign-in.</summary>
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayFabServer.json"); } }

        /// <summary>Every per-player (and per-group) store: the static dictionaries, by name, other than the functions.</summary>
        private static IEnumerable<KeyValuePair<string, IDictionary>> Stores()
        {
            return typeof(PlayFabServer).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(f => f.IsInitOnly && typeof(IDictionary).IsAssignableFrom(f.FieldType) && f.Name != "Functions")
                .Select(f => new KeyValuePair<string, IDictionary>(f.Name, (IDictionary)f.GetValue(null)));
        }

        /// <summary>Reads the data folder's file into the stores, once per folder.</summary>
        internal static void Load()
        {
            if (loadedFrom == Application.persistentDataPath) return;
            loadedFrom = Application.persistentDataPath;
            if (!File.Exists(FilePath)) return;
            var saved = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(FilePath));
            foreach (var store in Stores())
                if (saved[store.Key] != null) JsonConvert.PopulateObject(saved[store.Key].ToString(), store.Value);
        }

        /// <summary>Writes every store to the data folder's file.</summary>
        internal static void Save()
        {
            if (loadedFrom == null) return;
            File.WriteAllText(Path.Combine(loadedFrom, "PlayFabServer.json"), JsonConvert.SerializeObject(Stores().ToDictionary(s => s.Key, s => s.Value), Formatting.Indented));
        }

        internal static Dictionary<string, string> DataOf(string playerId)
        {
            Dictionary<string, string> data;
            if (!UserData.TryGetValue(playerId, out data)) UserData[playerId] = data = new Dictionary<string, string>();
            return data;
        }

        /// <summary>Answers a call that needs a signed-in player, or its error if there is none.</summary>
        internal static void AsPlayer(Action<PlayFabError> errorCallback, Action<string> answer)
        {
            Updater.Answer(() =>
            {
                if (CurrentPlayer == null) errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Not signed in" });
                else answer(CurrentPlayer);
            });
        }
    }

    /// <summary>The SDK's updater object: calls each answer on the next frame.</summary>
    internal class Updater : MonoBehaviour
    {
        internal static readonly List<Action> Pending = new List<Action>();
        private static Updater instance;

        internal static void Answer(Action answer)
        {
            if (instance == null)
            {
                var go = new GameObject("PlayFabHttp");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Updater>();
            }
            Pending.Add(answer);
        }

        private void Update()
        {
            var now = Pending.ToArray();
            Pending.Clear();
            foreach (var a in now)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (now.Length > 0) PlayFabServer.Save();
        }
    }

    public static partial class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Updater.Answer(() =>
            {
                string id;
                bool created = false;
                PlayFabServer.Load();
                if (!PlayFabServer.Accounts.TryGetValue(request.CustomId ?? "", out id))
                {
                    if (!request.CreateAccount || string.IsNullOrEmpty(request.CustomId))
                    {
                        errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.AccountNotFound, ErrorMessage = "User not found" });
                        return;
                    }
                    id = (0x1000000000000000L + PlayFabServer.Accounts.Count + 1).ToString("X");
                    PlayFabServer.Accounts[request.CustomId] = id;
                    created = true;
                }
                PlayFabServer.CurrentPlayer = id;
                PlayFabServer.DataOf(id)["Location"] = PlayFabServer.Location.ToString();
                resultCallback?.Invoke(new LoginResult { PlayFabId = id, NewlyCreated = created });
            });
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                Func<string, object, object> function;
                var answer = PlayFabServer.Functions.TryGetValue(request.FunctionName, out function) ? function(player, request.FunctionParameter) : null;
                resultCallback?.Invoke(new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = answer });
            });
        }

        /// <summary>Writes the given keys of the player's data.</summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                var data = PlayFabServer.DataOf(player);
                foreach (var pair in request.Data) data[pair.Key] = pair.Value;
                resultCallback?.Invoke(new UpdateUserDataResult());
            });
        }

        /// <summary>Reads the title's data: the given keys, or all of it.</summary>
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                var result = new GetTitleDataResult { Data = new Dictionary<string, string>() };
                foreach (var pair in PlayFabServer.TitleData)
                    if (request.Keys == null || request.Keys.Contains(pair.Key)) result.Data[pair.Key] = pair.Value;
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>Reads the player's data: the given keys, or all of it.</summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            PlayFabServer.AsPlayer(errorCallback, player =>
            {
                var result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
                foreach (var pair in PlayFabServer.DataOf(player))
                {
                    if (request.Keys == null || request.Keys.Contains(pair.Key)) result.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
                }
                resultCallback?.Invoke(result);
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }
}
