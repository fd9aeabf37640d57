/*
 * Tests that the stats and hints stores write their files under DataPath and read the values back
 * after NewRun simulates the next launch. The stats file is encrypted with a key tied to the
 * device id, while the hints file is stored as readable JSON. The tests also cover a file that
 * cannot be read, deleting a store, setting tutorial flags by name with a report to the server,
 * and mapping card ids to and from their names. SignIn and ServerData advance the PlayFab client
 * with one Engine.Step each, so the callbacks have run before the test reads the result.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using DorlaVia.Saving;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveDataTests : EngineTest
    {
        /// <summary>
        /// Builds the path a store uses on disk for its id. For example, "_hints" becomes
        /// DataPath/_hints.dat. The tests check the files through this path rather than through the
        /// store.
        /// </summary>
        private string SaveFile(string id) { return Path.Combine(DataPath, id + ".dat"); }

        /// <summary>
        /// Adds a PlayfabManager and logs in. One Engine.Step lets the login callback run, so later
        /// calls find a signed-in player.
        /// </summary>
        private static PlayfabManager SignIn()
        {
            var manager = Add<PlayfabManager>();
            manager.Login();
            Engine.Step();
            return manager;
        }

        /// <summary>
        /// Asks the server for the player's user data and steps the engine once so the callback can
        /// fill data. If the callback has not run by then, this returns null.
        /// </summary>
        private static Dictionary<string, UserDataRecord> ServerData()
        {
            Dictionary<string, UserDataRecord> data = null;
            PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => data = r.Data, null);
            Engine.Step();
            return data;
        }

        [Fact]
        public void StoresAreSavedEncryptedAndReadBackOnTheNextRun()
        {
            // A first run starts with default stats and logs the onboarding analytics event, yet
            // writes no stats file until Save is called.
            Assert.Equal(0, GlobalData.StatsData.MatchesWonMultiplayer);
            Assert.Contains("Analytics: onboarding_global_data_loaded", Debug.Lines);
            Assert.False(File.Exists(SaveFile("_comdt")));
            GlobalData.StatsData.MatchesWonMultiplayer = 4;
            GlobalData.StatsDS.Save();
            GlobalData.HintsData.GameTutorial1Played = true;
            GlobalData.HintsData.CardUpgradeBought = true;
            // HintsData.Save returns whether its write succeeded, while StatsDS.Save above is
            // called without a result.
            Assert.True(GlobalData.HintsData.Save());

            // The stats file must not show its field names in plain text, while the hints file
            // must hold the flag as plain JSON.
            Assert.DoesNotContain("MatchesWonMultiplayer", File.ReadAllText(SaveFile("_comdt")));
            Assert.Contains("\"GameTutorial1Played\":true", File.ReadAllText(SaveFile("_hints")));

            // NewRun simulates the next launch on the same data folder, so the values below can
            // only come from the files.
            NewRun();
            Assert.Equal(4, GlobalData.StatsData.MatchesWonMultiplayer);
            Assert.True(GlobalData.HintsData.GameTutorial1Played);
            Assert.True(GlobalData.HintsData.CardUpgradeBought);
            // SoftCheckAllTutorialsPlayed is true with only two flags set while
            // ChestTutorial1Played is still false, so it is not a plain AND of every flag.
            Assert.True(GlobalData.HintsData.SoftCheckAllTutorialsPlayed);
            Assert.False(GlobalData.HintsData.ChestTutorial1Played);
        }

        [Fact]
        public void AFileThatDoesNotDecryptIsBackedUpAndDefaultsAreWritten()
        {
            // A non-default value is saved so that the later zero proves the file was not read.
            GlobalData.StatsData.MatchesWonMultiplayer = 7;
            GlobalData.StatsDS.Save();
            string saved = File.ReadAllText(SaveFile("_comdt"));

            // The key is made from the device id: another device cannot read the file.
            SystemInfo.deviceUniqueIdentifier = "another-device";
            try
            {
                // The first failing load logs the decrypt error, falls back to defaults and copies
                // the old file contents unchanged to _comdt.bkp.
                NewRun();
                Assert.Equal(0, GlobalData.StatsData.MatchesWonMultiplayer);
                Assert.Contains(Debug.Lines, l => l.StartsWith("Error: Unable to Decrypt file"));
                Assert.Equal(saved, File.ReadAllText(Path.Combine(DataPath, "_comdt.bkp")));

                // A second failing load must not overwrite the first backup, so it writes
                // _comdt_2.bkp instead.
                NewRun();
                Assert.Equal(0, GlobalData.StatsData.MatchesWonMultiplayer);
                Assert.True(File.Exists(Path.Combine(DataPath, "_comdt_2.bkp")));
            }
            finally
            {
                // The device id that the other tests expect is restored even if an assertion above
                // fails.
                SystemInfo.deviceUniqueIdentifier = System.Environment.MachineName;
            }

            // A file that decrypts but does not parse gets defaults, with no backup.
            File.WriteAllText(SaveFile("_hints"), "{ not json");
            Assert.False(GlobalData.HintsData.GameTutorial1Played);
            Assert.False(File.Exists(Path.Combine(DataPath, "_hints.bkp")));
        }

        [Fact]
        public void DeletingAStoreRemovesItsFile()
        {
            GlobalData.StatsData.MatchesWonMultiplayer = 3;
            GlobalData.StatsDS.Save();
            // DeleteData removes the file and also resets the in-memory value to its default.
            GlobalData.StatsDS.DeleteData();
            Assert.False(File.Exists(SaveFile("_comdt")));
            Assert.Equal(0, GlobalData.StatsData.MatchesWonMultiplayer);

            GlobalData.HintsData.Save();
            // The static DeleteSaveFile removes a store's file by its id without going through the
            // store instance.
            ADataStorage.DeleteSaveFile("_hints");
            Assert.False(File.Exists(SaveFile("_hints")));
        }

        [Fact]
        public void ATutorialFlagIsSetByNameAndTheServerIsTold()
        {
            // Signing in first lets TutorialCompleted report the flags to the server.
            SignIn();
            // Each name must match a flag on the hints data. The server receives the value as the
            // string "true".
            GlobalData.HintsData.TutorialCompleted(new List<string> { "GameTutorial1Played", "BriefcaseUnlocked" });
            Assert.True(GlobalData.HintsData.GameTutorial1Played);
            Assert.True(GlobalData.HintsData.BriefcaseUnlocked);
            Assert.Equal("true", ServerData()["GameTutorial1Played"].Value);

            // An unknown name stops the list: the flags before it stay set, the rest and the
            // server report are skipped.
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial1Played", "NoSuchTutorial", "AlbumTutorial2Played" });
            Assert.Contains("Error: Tutorial flag 'NoSuchTutorial' not found", Debug.Lines);
            Assert.True(GlobalData.HintsData.AlbumTutorial1Played);
            Assert.False(GlobalData.HintsData.AlbumTutorial2Played);
            Assert.False(ServerData().ContainsKey("AlbumTutorial1Played"));
        }

        [Fact]
        public void AllTutorialsCanBeSkippedAndTheCloudFlagsOverwriteTheLocalOnes()
        {
            SignIn();
            // SetAllTutorialsPlayed sets AllTutorialsPlayed and AlbumTutorial5Played but leaves
            // GameTutorial2Played false, so it does not set every flag.
            GlobalData.HintsData.SetAllTutorialsPlayed();
            Assert.True(GlobalData.HintsData.AllTutorialsPlayed);
            Assert.True(GlobalData.HintsData.AlbumTutorial5Played);
            Assert.False(GlobalData.HintsData.GameTutorial2Played);
            Assert.Equal("true", ServerData()["AllTutorialsPlayed"].Value);
            // The flags are saved and the app relaunched to show that AllTutorialsPlayed survives
            // a new run.
            GlobalData.HintsData.Save();
            NewRun();
            Assert.True(GlobalData.HintsData.AllTutorialsPlayed);

            // The cloud copy is filled with defaults and then has one flag changed, so every other
            // field holds its default.
            var cloud = new HintsSO();
            cloud.WriteDefaults();
            cloud.ChestTutorial2Played = true;
            bool? newPlayerHeard = null;
            // The listener keeps the last value sent on OnNewPlayerSignal. After the overwrite it
            // must have fired with false, even though NewPlayerInCollection was set to true just
            // before.
            GlobalData.HintsData.OnNewPlayerSignal.AddListener(v => newPlayerHeard = v);
            GlobalData.HintsData.NewPlayerInCollection = true;
            // OverwriteHints takes every field from the cloud copy, so ChestTutorial2Played is set
            // and the locally set AllTutorialsPlayed and AlbumTutorial5Played are cleared.
            GlobalData.OverwriteHints(cloud);
            Assert.True(GlobalData.HintsData.ChestTutorial2Played);
            Assert.False(GlobalData.HintsData.AllTutorialsPlayed);
            Assert.False(GlobalData.HintsData.AlbumTutorial5Played);
            Assert.False(newPlayerHeard);

            GlobalData.HintsData.GameTutorial2Played = true;
            // A null cloud copy resets the flags to their defaults instead of keeping the local
            // ones.
            GlobalData.OverwriteHints(null);
            Assert.False(GlobalData.HintsData.GameTutorial2Played);
            Assert.False(GlobalData.HintsData.ChestTutorial2Played);
        }

        [Fact]
        public void CardIdsAreTheEnumNamesAndAnUnknownNameIsUndefined()
        {
            // ToStringID returns the enum member's name, and ToEnum maps Default and DefaultSecond
            // back to Barnetta and Horvath.
            Assert.Equal("Barnetta", CardIDUtils.ToStringID(CardID.Barnetta));
            Assert.Equal(CardID.Barnetta, CardIDUtils.ToEnum(CardIDUtils.Default));
            Assert.Equal(CardID.Horvath, CardIDUtils.ToEnum(CardIDUtils.DefaultSecond));
            // Matching is case sensitive. A lower-case name gives CardID.Undefined and logs an
            // error instead of throwing.
            Assert.Equal(CardID.Undefined, CardIDUtils.ToEnum("barnetta"));
            Assert.Contains("Error: Karel je linej barnetta", Debug.Lines);
        }
    }
}
