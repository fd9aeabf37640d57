/*
 * Static access point for the game's saved and runtime data. Each property builds its backing
 * object the first time it is read and returns that same instance afterwards, so every caller
 * shares one copy for the life of the process. The storage properties wrap JSDataStorage objects,
 * and the matching data properties return each storage's Data. OverwriteHints copies bool flags
 * from a hints object received from the cloud onto the local hints storage.
 */
using System;
using DorlaVia.Saving;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem.MultiplayerLeaguesSystem.Data;
using Assets.Scripts.Data.AppData;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Analytics;

namespace Assets.Scripts.Data
{
    public class GlobalData : MonoBehaviour
    {
        /// <summary>
        /// Created on the first read of LeveledCardsData and never reset.
        /// </summary>
        private static Assets.Scripts.Data.Cards.CardsSO _leveledCardsData;

        public static bool DailyRewardsAutoOpened = false;

        public static Assets.Scripts.Data.Cards.CardsSO LeveledCardsData
        {
            get
            {
                if (_leveledCardsData == null)
                {
                    _leveledCardsData = new Assets.Scripts.Data.Cards.CardsSO();
                }

                return _leveledCardsData;
            }
        }

        private static CampaignGlobalSO _campaignGlobalData;

        public static CampaignGlobalSO CampaignGlobalData
        {
            get
            {
                if (_campaignGlobalData == null)
                {
                    _campaignGlobalData = new CampaignGlobalSO();
                }

                return _campaignGlobalData;
            }
        }

        private static DorlaVia.Saving.JSDataStorage<Assets.Scripts.Data.AppData.AppDataSO> _applicationDS;

        public static DorlaVia.Saving.JSDataStorage<Assets.Scripts.Data.AppData.AppDataSO> ApplicationDS
        {
            get
            {
                if (_applicationDS == null)
                {
                    // Built with the constructor arguments shown. HintsDS passes null as the
                    // second argument, and TruhlyDS passes an extra true.
                    _applicationDS = new DorlaVia.Saving.JSDataStorage<Assets.Scripts.Data.AppData.AppDataSO>("_adt", "hra");
                }

                return _applicationDS;
            }
        }

        public static Assets.Scripts.Data.AppData.AppDataSO ApplicationData
        {
            // Reading ApplicationData goes through ApplicationDS, so the first read of either one
            // creates the storage.
            get { return ApplicationDS.Data; }
        }

        private static DorlaVia.Saving.JSDataStorage<StatsDataSO> _statsDS;

        public static DorlaVia.Saving.JSDataStorage<StatsDataSO> StatsDS
        {
            get
            {
                if (_statsDS == null)
                {
                    _statsDS = new DorlaVia.Saving.JSDataStorage<StatsDataSO>("_comdt", "hra");

                    // Inside the null check, so the analytics call happens only once, on the first
                    // read of StatsDS or StatsData. In FirstScreenInitialization.Start, StatsData
                    // is read before OnGameLoaded, so this event comes first unless the stats were
                    // read earlier.
                    OnboardingAnalytics.OnGlobalDataLoaded();
                }

                return _statsDS;
            }
        }

        public static StatsDataSO StatsData
        {
            get { return StatsDS.Data; }
        }

        private static DorlaVia.Saving.JSDataStorage<HintsSO> _hintsDS;

        public static DorlaVia.Saving.JSDataStorage<HintsSO> HintsDS
        {
            get
            {
                if (_hintsDS == null)
                {
                    _hintsDS = new DorlaVia.Saving.JSDataStorage<HintsSO>("_hints", null);
                }

                return _hintsDS;
            }
        }

        public static HintsSO HintsData
        {
            get { return HintsDS.Data; }
        }

        private static JSDataStorage<TruhlaSO> _truhlyDS;

        public static JSDataStorage<TruhlaSO> TruhlyDS
        {
            get
            {
                if (_truhlyDS == null)
                {
                    _truhlyDS = new JSDataStorage<TruhlaSO>("_trdt", "truhla", true);
                }

                return _truhlyDS;
            }
        }

        public static TruhlaSO TruhlyData
        {
            get { return TruhlyDS.Data; }
        }

        /// <summary>
        /// This method is used when data come from cloud. It takes data from cloud and save them into local,
        /// handling corner cases of missing data.
        /// </summary>
        public static void OverwriteHints(HintsSO hints)
        {
            // it shouldn't really never happen, but just in case
            if (hints == null)
            {
                // A null input becomes a defaulted object. As a result, the local flags copied
                // below end up false.
                hints = new HintsSO();
                hints.WriteDefaults();
            }

            Type type = hints.GetType();
            foreach (var propertyInfo in type.GetProperties())
            {
                // Only bool properties are copied, and Signal properties are skipped.
                // CardUpgradeBought, BriefcaseUnlocked and NewPlayerInCollection are set through
                // their Set methods, so a changed value can dispatch their signals.
                // SoftCheckAllTutorialsPlayed has an empty setter, so copying it has no effect.
                if (propertyInfo.PropertyType != typeof(bool))
                {
                    continue;
                }

                bool tutorialValue = (bool) propertyInfo.GetValue(hints, null);
                // Writes into the existing HintsDS.Data object in place. Nothing here saves the
                // storage.
                propertyInfo.SetValue(GlobalData.HintsDS.Data, tutorialValue, null);
            }
        }

        private static AppDataTemp _applicationDataTemporary;

        public static AppDataTemp ApplicationDataTemporary
        {
            get
            {
                if (_applicationDataTemporary == null)
                {
                    // A runtime-only object, created on first read like the storages but not
                    // backed by a JSDataStorage.
                    _applicationDataTemporary = new AppDataTemp();
                }

                return _applicationDataTemporary;
            }
        }

        private static AppDataLoaded _applicationDataLoaded;

        public static AppDataLoaded ApplicationDataLoaded
        {
            get
            {
                if (_applicationDataLoaded == null)
                {
                    _applicationDataLoaded = new AppDataLoaded();
                }

                return _applicationDataLoaded;
            }
        }
    }
}
