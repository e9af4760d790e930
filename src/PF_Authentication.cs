/*
 * Login callbacks store the PlayFab id in PF_PlayerData before raising OnLoginSuccess or
 * OnLoginFail. Link and unlink requests raise the loading prompt through PF_Bridge.Watch and
 * report their outcome through PF_Bridge under the same method. UpdateDisplayName and
 * RequestPhotonToken read the stored id, so a login must have succeeded before either is called.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Signs the player in to PlayFab (device id, Facebook, Google), links and unlinks those accounts, sets the display name
/// (the chosen name plus the trailer from the PlayFab id) and connects Photon with a PlayFab-issued token.
/// </summary>
public static class PF_Authentication
{
    /// <summary>
    /// Each event carries a message and a display style. Success events here use none and failures
    /// use error; nothing is raised when there are no subscribers.
    /// </summary>
    public static event UnityAction<string, MessageDisplayStyle> OnLoginSuccess;
    public static event UnityAction<string, MessageDisplayStyle> OnLoginFail;
    public static event UnityAction<string, MessageDisplayStyle> OnPhotonAuthenticationSuccess;
    public static event UnityAction<string, MessageDisplayStyle> OnPhotonAuthenticationFail;

    static readonly List<string> facebookPermissions = new List<string> { "public_profile", "email" };

    public static void LoginWithDeviceId(bool createAccount)
    {
        // The device identifier serves as the custom id; createAccount decides whether an id
        // PlayFab has not seen may open a new account.
        var request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = createAccount };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginResult, OnLoginError);
    }

    static void OnLoginResult(LoginResult result)
    {
        // The id is stored before the event fires, so listeners can immediately call methods that
        // read it.
        PF_PlayerData.playFabID = result.PlayFabId;
        // For example, a first sign-in reports "New account. Login Success: " followed by the id.
        if (OnLoginSuccess != null) OnLoginSuccess((result.NewlyCreated ? "New account. " : "") + "Login Success: " + result.PlayFabId, MessageDisplayStyle.none);
    }

    static void OnLoginError(PlayFabError error)
    {
        if (OnLoginFail != null) OnLoginFail(error.GenerateErrorReport(), MessageDisplayStyle.error);
    }

    /// <summary>Signs in with Facebook, or links Facebook to the account already signed in.</summary>
    public static void StartFacebookLogin()
    {
        if (!FB.IsInitialized)
        {
            // Init calls this method again once Facebook is initialized, and that second pass gets
            // past the check.
            FB.Init(StartFacebookLogin);
            return;
        }
        FB.LogInWithReadPermissions(facebookPermissions, result =>
        {
            // Login or link is decided when Facebook answers, by whether a PlayFab session exists
            // at that moment.
            bool linking = PlayFabClientAPI.IsClientLoggedIn();
            if (result.Error != null || result.Cancelled)
            {
                string message = "Facebook sign-in failed: " + (result.Error ?? "cancelled");
                // When Facebook gives no error text, the message ends in "cancelled". Failures
                // while linking go through PF_Bridge as LinkFacebookId; otherwise they go to
                // OnLoginFail.
                if (linking) PF_Bridge.RaiseCallbackError(message, PlayFabAPIMethods.LinkFacebookId, MessageDisplayStyle.error);
                else if (OnLoginFail != null) OnLoginFail(message, MessageDisplayStyle.error);
                return;
            }
            string token = AccessToken.CurrentAccessToken.TokenString;
            if (linking)
            {
                // The prompt is raised before the request, so it stays up until success or error
                // is reported under LinkFacebookId.
                PF_Bridge.Watch(PlayFabAPIMethods.LinkFacebookId);
                PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest { AccessToken = token }, linked =>
                {
                    // The flag is set before the success is raised, so listeners already see the
                    // new link state.
                    PF_PlayerData.linkedWithFacebook = true;
                    PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.LinkFacebookId);
                }, PF_Bridge.Error(PlayFabAPIMethods.LinkFacebookId));
            }
            else PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = token, CreateAccount = true }, OnLoginResult, OnLoginError);
        });
    }

    public static void UnlinkFbAccount()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.UnlinkFacebookId);
        PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), result =>
        {
            PF_PlayerData.linkedWithFacebook = false;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.UnlinkFacebookId);
        }, PF_Bridge.Error(PlayFabAPIMethods.UnlinkFacebookId));
    }

    /// <summary>Activates Play Games (nothing else does), signs in there and hands the server auth code on.</summary>
    static void WithGoogleAuthCode(TMP_Text debugText, UnityAction<string> onCode, UnityAction<string> onFail)
    {
        Write(debugText, "Google init started");
        // Play Games is initialized and activated on every Google login or link, asking for a
        // server auth code.
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().AddOauthScope("profile").RequestServerAuthCode(false).Build());
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        PlayGamesPlatform.Instance.Authenticate((success, message) =>
        {
            // A successful sign-in that yields no code is still treated as a failure, with the
            // message "no server auth code".
            string code = success ? PlayGamesPlatform.Instance.GetServerAuthCode() : null;
            Write(debugText, success ? "Google signed in" : "Google sign-in failed: " + message);
            if (code != null) onCode(code);
            else onFail("Google sign-in failed: " + (success ? "no server auth code" : message));
        });
    }

    static void Write(TMP_Text debugText, string line)
    {
        // Appends one line; a null debugText, as StartGoogleLink passes, writes nothing.
        if (debugText != null) debugText.text += line + "\n";
    }

    public static void StartGoogleLogin(bool createAccount, TMP_Text debugText)
    {
        // Google sign-in failures go straight to OnLoginFail, while PlayFab failures pass through
        // OnLoginError.
        WithGoogleAuthCode(debugText, code =>
        {
            var request = new LoginWithGoogleAccountRequest { ServerAuthCode = code, CreateAccount = createAccount };
            PlayFabClientAPI.LoginWithGoogleAccount(request, result =>
            {
                Write(debugText, "PlayFab Google login done");
                OnLoginResult(result);
            }, error =>
            {
                Write(debugText, "PlayFab Google login failed");
                OnLoginError(error);
            });
        }, message =>
        {
            if (OnLoginFail != null) OnLoginFail(message, MessageDisplayStyle.error);
        });
    }

    public static void StartGoogleLink()
    {
        // Watch runs only after a code arrives, so no loading prompt covers the Google sign-in
        // itself. A failure there is reported as a LinkGoogleId error.
        WithGoogleAuthCode(null, code =>
        {
            PF_Bridge.Watch(PlayFabAPIMethods.LinkGoogleId);
            PlayFabClientAPI.LinkGoogleAccount(new LinkGoogleAccountRequest { ServerAuthCode = code }, result =>
            {
                PF_PlayerData.linkedWithGoogle = true;
                PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.LinkGoogleId);
            }, PF_Bridge.Error(PlayFabAPIMethods.LinkGoogleId));
        }, message => PF_Bridge.RaiseCallbackError(message, PlayFabAPIMethods.LinkGoogleId, MessageDisplayStyle.error));
    }

    public static void UnlinkGoogle()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.UnlinkGoogleId);
        PlayFabClientAPI.UnlinkGoogleAccount(new UnlinkGoogleAccountRequest(), result =>
        {
            PF_PlayerData.linkedWithGoogle = false;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.UnlinkGoogleId);
        }, PF_Bridge.Error(PlayFabAPIMethods.UnlinkGoogleId));
    }

    /// <summary>
    /// Sets the display name to name plus the trailer (the last playerNameTrailerSize characters of the PlayFab id). A
    /// refusal (e.g. a taken name) is reported with style none: the callers show their own prompt.
    /// </summary>
    public static void UpdateDisplayName(string name, UnityAction onSuccess = null, UnityAction onFail = null)
    {
        string id = PF_PlayerData.playFabID;
        // For example, an id of length 16 with a trailer size of 4 appends its last 4 characters
        // to name. The id must be set and at least that long.
        string displayName = name + id.Substring(id.Length - PF_PlayerData.playerNameTrailerSize);
        PF_Bridge.Watch(PlayFabAPIMethods.UpdateDisplayName);
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, result =>
        {
            // Stores the name exactly as PlayFab returned it.
            PF_PlayerData.FullPlayerName = result.DisplayName;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.UpdateDisplayName);
            if (onSuccess != null) onSuccess();
        }, error =>
        {
            PF_Bridge.RaiseCallbackError(error.GenerateErrorReport(), PlayFabAPIMethods.UpdateDisplayName, MessageDisplayStyle.none);
            if (onFail != null) onFail();
        });
    }

    /// <summary>Gets a Photon token from PlayFab and connects Photon with it; reconnect first drops a live connection.</summary>
    public static void RequestPhotonToken(bool reconnect)
    {
        // Dropping a live connection first makes the later ConnectUsingSettings start fresh under
        // the new credentials.
        if (reconnect && PhotonNetwork.connected) PhotonNetwork.Disconnect();
        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest(), result =>
        {
            // The user id and the "username" parameter are both the PlayFab id, and "token"
            // carries the PlayFab-issued token. The Custom type makes Photon check them through
            // custom authentication.
            var auth = new AuthenticationValues(PF_PlayerData.playFabID) { AuthType = CustomAuthenticationType.Custom };
            auth.AddAuthParameter("username", PF_PlayerData.playFabID);
            auth.AddAuthParameter("token", result.PhotonCustomAuthenticationToken);
            PhotonNetwork.AuthValues = auth;
            // This reports the token only; the outcome of the Photon connection is not reported
            // here.
            if (OnPhotonAuthenticationSuccess != null) OnPhotonAuthenticationSuccess("Photon token received", MessageDisplayStyle.none);
            PhotonNetwork.ConnectUsingSettings(Singleton<GameController>.Instance._gameVersion);
        }, error =>
        {
            if (OnPhotonAuthenticationFail != null) OnPhotonAuthenticationFail(error.GenerateErrorReport(), MessageDisplayStyle.error);
        });
    }
}
