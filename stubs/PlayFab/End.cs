// Stand-in for the PlayFab client SDK's Facebook sign-in (see PlayFab.cs): the server cannot ask
// Facebook about a token here, so every Facebook sign-in is refused.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static partial class PlayFabClientAPI
    {
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Updater.Answer(() => errorCallback?.Invoke(new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Facebook token not valid" }));
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithFacebookRequest
    {
        public string AccessToken;
        public bool CreateAccount;
    }
}
