// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service: nobody is logged
// in, and a login is cancelled, unless a test's own call to FB.SetNextLogin says who logs in. A
// photo posted through the Graph API goes up for a logged-in user who gave the publish permission.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        static string nextUserId;

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>For tests: the Facebook user that the next login signs in (null: it is cancelled).</summary>
        public static void SetNextLogin(string userId) { nextUserId = userId; }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (nextUserId != null)
                AccessToken.CurrentAccessToken = new AccessToken { UserId = nextUserId, TokenString = "token-" + nextUserId, Permissions = new List<string>(permissions) };
            nextUserId = null;
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken, Cancelled = AccessToken.CurrentAccessToken == null });
        }

        /// <summary>A login that the test's next user gives; otherwise it is cancelled and the old token stays.</summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            bool given = nextUserId != null;
            LogInWithReadPermissions(permissions, null);
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken, Cancelled = !given });
        }

        /// <summary>Posts to the Graph API: it goes up for a logged-in user who gave publish_actions.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            bool allowed = IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");
            callback?.Invoke(new GraphResult { Error = allowed ? null : "(#200) Requires extended permission: publish_actions" });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        class GraphResult : IGraphResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
        }

        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
            public string Error { get; set; }
            public bool Cancelled { get; set; }
        }
    }
}
