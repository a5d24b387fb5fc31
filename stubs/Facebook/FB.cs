// Stand-in for the Facebook SDK (Facebook.Unity): the SDK starts, but its sign-in is refused on this machine,
// so no one is logged in and no Graph API call is answered.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public string TokenString;
        public string UserId;
        public static AccessToken CurrentAccessToken;
    }

    public class FacebookResult
    {
        public string Error;
        public bool Cancelled;
        public string RawResult;
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<FacebookResult> callback)
        {
            callback(new FacebookResult { Error = "Facebook sign-in is not available" });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, FacebookDelegate<FacebookResult> callback)
        {
            callback(new FacebookResult { Error = "Not logged in" });
        }
    }
}
