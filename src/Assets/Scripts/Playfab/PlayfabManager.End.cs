using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Mobile.PlayfabUtils;
using Assets.Scripts.Windows.PlayfabWindows;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        /// <summary>
        /// Why the local data had to be synced with the server again.
        /// </summary>
        public enum DataResyncContext
        {
            FreeCardsCountMismatch
        }

        private readonly Signal _signalOnDataSyncDone = new Signal();
        private PlayfabChooseLoginWindowController _loginWindow;

        /// <summary>
        /// Dispatched when ResyncData has loaded the player's data again.
        /// </summary>
        public Signal SignalOnDataSyncDone
        {
            get { return _signalOnDataSyncDone; }
        }

        /// <summary>
        /// Tells the server why the data is resynced (cloud script "ReportDataResync").
        /// </summary>
        public void ReportDataResync(DataResyncContext context)
        {
            ExecuteEndScript("ReportDataResync", new Dictionary<string, object> { { "Context", context.ToString() } });
        }

        /// <summary>
        /// Asks the server for the reward for updating the app (cloud script
        /// "RequestAppUpdateReward").
        /// </summary>
        public void RequestAppUpdateReward()
        {
            ExecuteEndScript("RequestAppUpdateReward", null);
        }

        /// <summary>
        /// Opens the window that offers the sign-in providers, with the term as its message; the
        /// provider chosen there signs the player in.
        /// </summary>
        public void ChooseLoginProvider(string term)
        {
            var detail = WindowManager.Instance.OpenWindow(WindowID.PlayfabChooseLoginWindow, null, new PlayfabChooseLoginParams(term));
            _loginWindow = (PlayfabChooseLoginWindowController)detail.WindowController;
            _loginWindow.OnLoginMethodChosenSignal.AddListener(OnLoginMethodChosen);
        }

        /// <summary>
        /// Signs in with the provider; a guest signs in with this device's ID.
        /// </summary>
        public void Login(PlayfabLoginType loginType)
        {
            if (loginType == PlayfabLoginType.Facebook)
            {
                FB.LogInWithReadPermissions(new List<string> { "public_profile" }, OnFacebookLogin);
            }
            else
            {
                Login();
            }
        }

        private void OnLoginMethodChosen(PlayfabLoginType loginType)
        {
            _loginWindow.OnLoginMethodChosenSignal.RemoveListener(OnLoginMethodChosen);
            _loginWindow.CloseWindow();
            Login(loginType);
        }

        /// <summary>
        /// Without a Facebook sign-in the player stays signed in as before (a guest).
        /// </summary>
        private void OnFacebookLogin(ILoginResult result)
        {
            if (!FB.IsLoggedIn)
            {
                Debug.LogWarning("PlayFab: Facebook sign-in refused, the player stays a guest");
                return;
            }

            var request = new LoginWithFacebookRequest { AccessToken = AccessToken.CurrentAccessToken.TokenString, CreateAccount = true };
            PlayFabClientAPI.LoginWithFacebook(request, OnLoginSuccess, OnApiError);
        }

        private void ExecuteEndScript(string functionName, Dictionary<string, object> parameters)
        {
            var request = new ExecuteCloudScriptRequest { FunctionName = functionName, FunctionParameter = parameters };
            PlayFabClientAPI.ExecuteCloudScript(request, OnCloudScriptResult, OnApiError);
        }
    }
}
