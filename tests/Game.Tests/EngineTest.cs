using System;
using System.IO;
using System.Reflection;
using Assets.Scripts.Data;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, as Unity's is: tests that run frames do not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts on a fresh engine with its own data folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(DataPath);
            NewRun();
            PlayFab.PlayFabServer.Reset();
            UnityEngine.Purchasing.StoreStandIn.Reset();
        }

        /// <summary>The game's classes whose static state lasts for one run of the app.</summary>
        private static readonly Type[] RunStatics =
        {
            typeof(GlobalData), typeof(Assets.Scripts.SoccerMatchManager.MultiplayerData),
            typeof(Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem.MultiplayerLeaguesManager),
            typeof(Assets.Scripts.SoccerMatchManager.SoccerCampaignsManager),
        };

        /// <summary>
        /// Starts the app again on the same data folder and server: a fresh engine, and the game's
        /// static data (GlobalData's stores, the managers' instances) forgotten, as a new process has it.
        /// </summary>
        protected void NewRun()
        {
            Engine.Reset(DataPath);
            foreach (var type in RunStatics)
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsInitOnly && !field.IsLiteral)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }

        protected static T Add<T>(string name = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null) go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
