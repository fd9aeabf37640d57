/*
 * Reports any non-null resync context to the PlayfabManager singleton, starts a resync in Start,
 * and closes itself when the manager's sync-done signal fires; the listener exists only while
 * enabled.
 */
using UnityEngine;
using DorlaVia.Utils;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;

namespace Assets.Scripts.Windows
{
    public class ServerSyncWindowController : PuppetBaseWindowController
    {
        protected internal override void PrepareToOpenWindow(object context)
        {
            if(context != null)
            {
                // A non-null context of any other type throws InvalidCastException here.
                var playerDataContext = (PlayfabManager.DataResyncContext)context;
                Singleton<PlayfabManager>.Instance.ReportDataResync(playerDataContext);
            }
        }

        void Start()
        {
            Singleton<PlayfabManager>.Instance.ResyncData();
        }

        void OnEnable()
        {
            Singleton<PlayfabManager>.Instance.SignalOnDataSyncDone.AddListener(OnDataSyncDone);
        }

        void OnDisable()
        {
            // Detaching keeps the signal from calling back into a disabled window.
            Singleton<PlayfabManager>.Instance.SignalOnDataSyncDone.RemoveListener(OnDataSyncDone);
        }

        void OnDataSyncDone()
        {
            CloseWindow();
        }
    }
}
