// Stand-in for Google Play Games for Unity (GooglePlayGames, legacy 0.9/0.10 API): a sign-in service with one local test user,
// whose server auth code is the setting GOOGLE_TEST_CODE ("local" by default).
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesPlatform() { Engine.Resetting += () => { instance = null; DebugLogEnabled = false; }; }

        readonly PlayGamesClientConfiguration configuration;
        bool authenticated;
        PlayGamesPlatform(PlayGamesClientConfiguration configuration) { this.configuration = configuration; }

        static string TestCode => Environment.GetEnvironmentVariable("GOOGLE_TEST_CODE") ?? "local";
        /// <summary>Google's side of a code exchange (PlayFab asks it): the user a server auth code belongs to, or null.</summary>
        internal static string UserIdOfCode(string code) => string.IsNullOrEmpty(code) ? null : "g-" + code;

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform(configuration);
        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool, string> callback)
            => Engine.Post(() => { authenticated = true; callback?.Invoke(true, "Signed in"); });

        /// <summary>The code for the game's server, when the configuration asked for one and the user is signed in.</summary>
        public string GetServerAuthCode() => authenticated && configuration.IsRequestingAuthCode ? TestCode : null;
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
        public bool IsRequestingAuthCode { get; private set; }

        public class Builder
        {
            bool requestAuthCode;
            public Builder AddOauthScope(string scope) => this;
            public Builder RequestServerAuthCode(bool forceRefresh) { requestAuthCode = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { IsRequestingAuthCode = requestAuthCode };
        }
    }
}
