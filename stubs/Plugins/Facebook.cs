// Stand-in for the Facebook Unity SDK (Facebook.Unity): init, a local sign-in, app requests, the Graph "/me" call, app events.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
    public interface IGraphResult : IResult { }

    internal class ResultBase : IResult, ILoginResult, IAccessTokenRefreshResult, IAppRequestResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Permissions = permissions.ToList();
            TokenString = "local-" + Guid.NewGuid().ToString("N");
            LastRefresh = DateTime.UtcNow;
            ExpirationTime = DateTime.UtcNow.AddDays(60);
        }

        internal JObject ToJson()
        {
            return new JObject
            {
                ["user_id"] = UserId, ["access_token"] = TokenString, ["permissions"] = new JArray(Permissions),
                ["expiration_timestamp"] = new DateTimeOffset(ExpirationTime).ToUnixTimeSeconds().ToString(),
                ["last_refresh"] = new DateTimeOffset(LastRefresh ?? DateTime.UtcNow).ToUnixTimeSeconds().ToString(),
            };
        }
    }

    // The SDK facade. The signed-in user is a local one: a stable id from the machine's user, named after it.
    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        // Hosts/tests: the friend id an app request goes to when no `to` list is given, the purchases and app events logged.
        public static string LocalFriendId = PluginLoop.LocalUserId("fb-friend");
        public static readonly List<string> LoggedEvents = new List<string>();

        internal static string LocalUserName { get { return string.IsNullOrEmpty(Environment.UserName) ? "Local User" : Environment.UserName; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            if (!IsInitialized) { Debug.LogError("FB.ActivateApp: FB has not been initialized"); return; }
            LoggedEvents.Add("fb_mobile_activate_app");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new ResultBase();
            if (!IsInitialized) result.Error = "FB.Init() has not been called";
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(PluginLoop.LocalUserId("facebook"), permissions ?? new[] { "public_profile" });
                result.AccessToken = AccessToken.CurrentAccessToken;
                JObject raw = AccessToken.CurrentAccessToken.ToJson();
                raw["callback_id"] = "1";
                result.RawResult = raw.ToString(Formatting.None);
            }
            Answer(callback, result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new ResultBase();
            if (!IsLoggedIn) result.Error = "An active access token must be used to send app requests.";
            else
            {
                List<string> ids = to != null ? to.ToList() : new List<string> { LocalFriendId };
                if (excludeIds != null) ids = ids.Except(excludeIds).ToList();
                if (maxRecipients.HasValue && ids.Count > maxRecipients.Value) ids = ids.Take(maxRecipients.Value).ToList();
                result.RequestID = DateTime.UtcNow.Ticks.ToString();
                result.To = ids;
                result.RawResult = new JObject { ["request"] = result.RequestID, ["to"] = string.Join(",", ids), ["callback_id"] = "2" }.ToString(Formatting.None);
                Debug.Log("[FB] app request '" + message + "' to " + string.Join(",", ids));
            }
            Answer(callback, result);
        }

        // Graph API: "/me" (fields id, name, picture) answers from the signed-in local user.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new ResultBase();
            string path = query.Split('?')[0].Trim('/');
            if (!IsLoggedIn) result.Error = "An active access token must be used to query information about the current user.";
            else if (method != HttpMethod.GET || path != "me") result.Error = "Unsupported request: " + method + " " + query;
            else
            {
                string[] fields = { "id", "name" };
                int q = query.IndexOf("fields=", StringComparison.Ordinal);
                if (q >= 0) fields = query.Substring(q + 7).Split('&')[0].Split(',');
                JObject me = new JObject();
                foreach (string f in fields)
                {
                    if (f == "id") me["id"] = AccessToken.CurrentAccessToken.UserId;
                    else if (f == "name") me["name"] = LocalUserName;
                    else if (f.StartsWith("picture")) me["picture"] = new JObject { ["data"] = new JObject { ["height"] = 1, ["width"] = 1, ["is_silhouette"] = true, ["url"] = PluginLoop.BlankImageUrl } };
                }
                if (!me.ContainsKey("id")) me["id"] = AccessToken.CurrentAccessToken.UserId;
                result.RawResult = me.ToString(Formatting.None);
            }
            Answer(callback, result);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            string line = "fb_mobile_purchase " + logPurchase + " " + (currency ?? "USD") + (parameters != null ? " " + JsonConvert.SerializeObject(parameters) : "");
            LoggedEvents.Add(line);
            Debug.Log("[FB] " + line);
        }

        static void Answer<T>(FacebookDelegate<T> callback, ResultBase result) where T : IResult
        {
            if (result.Error != null && result.RawResult == null) result.RawResult = new JObject { ["error"] = result.Error }.ToString(Formatting.None);
            if (callback != null) PluginLoop.Post(() => callback((T)(IResult)result));
        }

        public sealed class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                var result = new ResultBase();
                if (!IsLoggedIn) result.Error = "No current access token to refresh";
                else
                {
                    AccessToken old = AccessToken.CurrentAccessToken;
                    AccessToken.CurrentAccessToken = new AccessToken(old.UserId, old.Permissions);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                    result.RawResult = AccessToken.CurrentAccessToken.ToJson().ToString(Formatting.None);
                }
                Answer(callback, result);
            }
        }
    }
}
