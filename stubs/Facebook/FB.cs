// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service with one local test user, whose access token
// is the setting FB_TEST_TOKEN ("local" by default) and whose name is FB_TEST_NAME ("Test User" by default).
using System;
using System.Collections.Generic;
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
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }

    class FacebookResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult => PlayFab.Json.JsonWrapper.SerializeObject(ResultDictionary);
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }

    public static class FB
    {
        static FB() { Engine.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        static string TestToken => Environment.GetEnvironmentVariable("FB_TEST_TOKEN") ?? "local";
        static string TestName => Environment.GetEnvironmentVariable("FB_TEST_NAME") ?? "Test User";
        /// <summary>Facebook's side of a token check (PlayFab asks it): the user a token belongs to, or null.</summary>
        internal static string UserIdOfToken(string token) => string.IsNullOrEmpty(token) ? null : "fb-" + token;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// onHideUnity is ignored here, unlike the Facebook SDK, which calls it when its own
        /// dialogs show or hide.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
            => Engine.Post(() => { IsInitialized = true; onInitComplete?.Invoke(); });

        /// <summary>
        /// Does nothing here; the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// Permissions are ignored and no dialog shows: once Init has run, this always succeeds as
        /// the test user, whereas the Facebook SDK asks the user, who may cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
            => Engine.Post(() =>
            {
                var result = new FacebookResult();
                if (!IsInitialized) result.Error = "FB.Init() has not been called";
                else
                    AccessToken.CurrentAccessToken = result.AccessToken = new AccessToken(TestToken, UserIdOfToken(TestToken));
                callback?.Invoke(result);
            });

        /// <summary>The Graph API: "/me" (any fields) gives the signed-in user's id and name.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
            => Engine.Post(() =>
            {
                var result = new FacebookResult();
                if (!IsLoggedIn) result.Error = "Not logged in";
                else if (method != HttpMethod.GET || !(query == "/me" || query.StartsWith("/me?"))) result.Error = "Unsupported request " + method + " " + query;
                else { result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId; result.ResultDictionary["name"] = TestName; }
                callback?.Invoke(result);
            });
    }
}
