// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in service that no one is signed in to.
// LogInWithReadPermissions reports "cancelled", API/AppRequest/GetAppLink report an error, unless a
// test's own call FB.TestLogIn(userId, name) has made that user the one the sign-in accepts. A signed-in
// user's app requests (invitations) go to the friends a test's own call FB.TestPickFriends picks in the
// request dialog; they are kept in Facebook.json under the data folder and read and deleted by the graph API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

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
        private static string[] s_pickedFriends = new string[0];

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

        // Test-only: the friends the next app request dialog picks.
        public static void TestPickFriends(params string[] userIds)
        {
            s_pickedFriends = userIds;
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
            FacebookResult r = FacebookResult.Failed();
            List<Invitation> requests = AppRequests();
            if (IsLoggedIn && method == HttpMethod.GET && query.StartsWith("me/apprequests"))
            {
                List<object> data = requests.Where(q => q.to == s_testUserId).Select(q => (object)new Dictionary<string, object>
                {
                    { "id", q.id }, { "created_time", q.created }, { "from", new Dictionary<string, object> { { "id", q.from }, { "name", q.fromName } } },
                }).ToList();
                r = new FacebookResult { ResultDictionary = new Dictionary<string, object> { { "data", data } }, RawResult = "{}" };
            }
            else if (IsLoggedIn && method == HttpMethod.DELETE && requests.RemoveAll(q => q.id == query && q.to == s_testUserId) > 0)
            {
                SaveAppRequests(requests);
                r = new FacebookResult { ResultDictionary = new Dictionary<string, object> { { "success", true } }, RawResult = "{\"success\":true}" };
            }
            if (callback != null) callback(r);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Console.WriteLine("[Facebook] AppRequest " + title);
            if (!IsLoggedIn)
            {
                if (callback != null) callback(FacebookResult.Failed());
                return;
            }
            string[] picked = to == null ? s_pickedFriends : to.ToArray();
            s_pickedFriends = new string[0];
            List<Invitation> requests = AppRequests();
            foreach (string friend in picked)
            {
                requests.Add(new Invitation { id = Guid.NewGuid().ToString("N"), from = s_testUserId, fromName = s_testUserName, to = friend, created = DateTimeOffset.FromUnixTimeMilliseconds(UnityEngine.Engine.now).UtcDateTime.ToString("o") });
            }
            SaveAppRequests(requests);
            if (callback != null) callback(new FacebookResult { To = picked, RawResult = "{}" });
        }

        private class Invitation
        {
            public string id;
            public string from;
            public string fromName;
            public string to;
            public string created;
        }

        private static string AppRequestsFile
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "Facebook.json"); }
        }

        private static List<Invitation> AppRequests()
        {
            string file = AppRequestsFile;
            return File.Exists(file) ? JsonSerializer.Deserialize<List<Invitation>>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true }) : new List<Invitation>();
        }

        private static void SaveAppRequests(List<Invitation> requests)
        {
            File.WriteAllText(AppRequestsFile, JsonSerializer.Serialize(requests, new JsonSerializerOptions { IncludeFields = true }));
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
