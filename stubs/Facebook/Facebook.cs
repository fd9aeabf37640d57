// Stand-in for Facebook's SDK (Facebook.Unity): there is no Facebook here, so a sign-in answers as a
// player who did not sign in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { }

    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }
        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get { return false; } }

        /// <summary>Answers at once: not signed in.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null) callback(new LoginResult());
        }

        private class LoginResult : ILoginResult { }
    }
}

namespace Facebook.MiniJSON { internal class Marker { } }
