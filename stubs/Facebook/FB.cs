// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in service that no one is signed in to.
// LogInWithReadPermissions reports "cancelled", API/AppRequest/GetAppLink report an error, unless a
// test's own call FB.TestLogIn(userId, name) has made that user the one the sign-in accepts.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public static class FB
    {
        private static string s_testUserId;
        private static string s_testUserName;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static string AppId { get { return string.Empty; } }

        // Test-only: signs the given user in now and lets later sign-ins accept them.
        public static void TestLogIn(string userId, string name)
        {
            s_testUserId = userId;
            s_testUserName = name;
            AccessToken.CurrentAccessToken = userId == null ? null : new AccessToken("test-token-" + userId, userId);
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Console.WriteLine("[Facebook] LogInWithReadPermissions");
            FacebookResult r = new FacebookResult();
            if (s_testUserId == null)
            {
                r.Cancelled = true;
                r.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken("test-token-" + s_testUserId, s_testUserId);
                r.AccessToken = AccessToken.CurrentAccessToken;
                r.ResultDictionary = new Dictionary<string, object> { { "user_id", s_testUserId }, { "name", s_testUserName } };
                r.RawResult = "{\"user_id\":\"" + s_testUserId + "\"}";
            }
            if (callback != null) callback(r);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Console.WriteLine("[Facebook] API " + method + " " + query);
            if (callback != null) callback(FacebookResult.Failed());
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Console.WriteLine("[Facebook] AppRequest " + title);
            if (callback != null) callback(FacebookResult.Failed());
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null) callback(FacebookResult.Failed());
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public string ToJson()
        {
            return "{\"token\":\"" + TokenString + "\",\"user_id\":\"" + UserId + "\"}";
        }

        public override string ToString()
        {
            return "AccessToken user_id=" + UserId;
        }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IEnumerable<string> To { get; set; }
        public string Url { get; set; }

        internal static FacebookResult Failed()
        {
            return new FacebookResult { Error = "Facebook is not available" };
        }

        public override string ToString()
        {
            return "FacebookResult error=" + (Error ?? "null") + " cancelled=" + Cancelled;
        }
    }
}
