// Stand-in for the PlayFab SDK's PlayFabError, its error codes and PlayFab.Json.JsonWrapper (here over System.Text.Json).
using System;
using System.Text.Json;

namespace PlayFab
{
    /// <summary>
    /// Only some of the SDK's codes, numbered from 0 in this order, so their int values differ from
    /// the SDK's, where InvalidParams is 1000.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown, ServiceUnavailable, NotAuthenticated, InvalidParams, AccountNotFound, NameNotAvailable,
        InvalidFacebookToken, InvalidGoogleToken, LinkedAccountAlreadyClaimed, AccountAlreadyLinked, AccountNotLinked,
        InsufficientFunds, ItemNotFound, WrongPrice, UsersAlreadyFriends, CloudScriptNotFound, CloudScriptExecutionError
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    /// <summary>A refusal by the title: it reaches the caller's error callback.</summary>
    public class PlayFabException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
    }
}

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        public static string SerializeObject(object obj) => JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), Options);
        public static T DeserializeObject<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
