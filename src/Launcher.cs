/*
 * Runs the sign-in screen. On enable it subscribes to the PF_Authentication login and
 * Photon-authentication events. On Start it wires the three sign-in buttons, sets the Photon
 * network options and begins a device-ID login that repeats every five seconds. A login success
 * whose message contains "Success" requests the main menu scene, at once in dev mode or after the
 * intro panel's tween sequence finishes. A Photon-authentication success sets isConnecting, which
 * ends the retry loop and swaps the control panel for the progress panel. Reaching the Photon
 * master server also requests the main menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Photon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class Launcher : PunBehaviour
{
    public TMP_Text debugText;
    public PhotonLogLevel LogLevel;
    public GameObject controlPanel;
    public GameObject progressPanel;
    public IntroPanel introPanel;
    public Button signInWithFB;
    public Button signInWithDeviceID;
    public Button signInWithGoogle;

    /// <summary>
    /// Set to true only by HandleOnPhotonAuthenticationSuccess. StartLogin polls it to decide
    /// whether to send another device-ID login.
    /// </summary>
    private bool isConnecting = false;     
    /// <summary>
    /// Invoked by MoveToMainMenu just before each scene-change request.
    /// </summary>
    private UnityEvent onNamePicked = new UnityEvent();
    /// <summary>
    /// Counts TryUpdateName calls and is never reset, so calls 1 to 4 send an UpdateDisplayName
    /// request and call 5 shows the error prompt instead.
    /// </summary>
    private int updateDisplayNameTries;
    private string triedName;
    private bool triedSignOut = false;

    private static UnityAction ajs;

    /// <summary>
    /// The PF_Authentication events are reached through the type name, so they are static. Pairing
    /// these subscriptions with the removals in OnDisable stops handlers from running on a disabled
    /// launcher.
    /// </summary>
    private void OnEnable()
    {
        PF_Authentication.OnLoginFail += HandleOnLoginFail;
        PF_Authentication.OnLoginSuccess += HandleOnLoginSuccess;
        PF_Authentication.OnPhotonAuthenticationFail += HandleOnPhotonAuthenticationFail;
        PF_Authentication.OnPhotonAuthenticationSuccess += HandleOnPhotonAuthenticationSuccess;
    }

    private void OnDisable()
    {
        PF_Authentication.OnLoginFail -= HandleOnLoginFail;
        PF_Authentication.OnLoginSuccess -= HandleOnLoginSuccess;
        PF_Authentication.OnPhotonAuthenticationFail -= HandleOnPhotonAuthenticationFail;
        PF_Authentication.OnPhotonAuthenticationSuccess -= HandleOnPhotonAuthenticationSuccess;
    }

    void Start () {
        // Turns off all Unity logger output, so the Debug.Log and Debug.LogError calls in this
        // class print nothing.
        Debug.unityLogger.logEnabled = false;


        signInWithDeviceID.gameObject.SetActive(true);
        signInWithFB.gameObject.SetActive(true);

        // Clears runtime listeners first, so a click runs only the login handler added here.
        signInWithFB.onClick.RemoveAllListeners();
        signInWithFB.onClick.AddListener(PF_Authentication.StartFacebookLogin);

        signInWithDeviceID.onClick.RemoveAllListeners();
        signInWithDeviceID.onClick.AddListener(() => SigninWithDeviceID(true));

        signInWithGoogle.onClick.RemoveAllListeners();
        signInWithGoogle.onClick.AddListener(() => PF_Authentication.StartGoogleLogin(true, debugText));

        // With lobby auto-join off, connecting to the master server ends at OnConnectedToMaster
        // without joining a lobby. automaticallySyncScene makes clients follow the level the
        // master client loads.
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.automaticallySyncScene = true;
        PhotonNetwork.logLevel = LogLevel;
        PhotonNetwork.sendRate = 30;
        PhotonNetwork.sendRateOnSerialize = 12;
        PhotonNetwork.autoCleanUpPlayerObjects = true;

        // The login loop runs as a coroutine so that its five-second waits do not block the frame.
        StartCoroutine(StartLogin());
	}

    IEnumerator DelaySignIn(float time)
    {
        yield return new WaitForSeconds(time);

        PF_Authentication.StartGoogleLogin(true, debugText);
    }


    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Sends one request right away. Because isConnecting is still false, the first pass of the
    /// loop sends a second one. Requests then repeat at 5 s, 10 s and so on until Photon
    /// authentication succeeds.
    /// </summary>
    IEnumerator StartLogin()
    { 
        SigninWithDeviceID(true);

        // The loop stops once the login has brought the Photon authentication.
        while(!isConnecting)
        {

            SigninWithDeviceID(true);

            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// The default is false, but every caller in this class passes true.
    /// </summary>
    void SigninWithDeviceID(bool createAccount = false)
    {
        PF_Authentication.LoginWithDeviceId(createAccount);
    }


    private void HandleOnLoginSuccess(string message, MessageDisplayStyle style)
    {
        // Messages without "Success" are ignored here, so the screen stays put.
        if (message.Contains("Success"))
        {
            // Dev mode skips waiting for the intro animation.
            if(Singleton<GameController>.Instance.devModeEnabled)
            {
                MoveToMainMenu();
            }
            else
            {
                StartCoroutine(MoveToMainMenuCR());
            }

            // Hides whatever info dialog is showing, such as the "No internet" one that
            // HandleOnLoginFail opens.
            Singleton<DialogCanvasController>.Instance.HideInfoDialog(0);
        }
    }

    void ValidateName(string name)
    {

        // A name the GameController rejects is dropped, and no update is attempted.
        if (Singleton<GameController>.Instance.ValidateName(name))
        {
            triedName = name;
            TryUpdateName();

   
        }
    }

    IEnumerator MoveToMainMenuCR()
    {
        // WaitForCompletion yields until the DOTween sequence finishes, so the scene change
        // follows the intro.
        yield return introPanel.GetIntroSequence().WaitForCompletion();
        MoveToMainMenu();
    }

    void MoveToMainMenu()
    {
        if(onNamePicked != null)
        {
            onNamePicked.Invoke();
        }

        PunBehaviourSingleton<SceneController>.Instance.RequestSceneChange(SceneController.GameScenes.SmallMainMenu_quavitia);
    }

    void TryUpdateName()
    {
        updateDisplayNameTries++;

        if (updateDisplayNameTries < 5)
        {
            // On success the player goes to the main menu. On failure this method runs again and
            // increments the counter, which forms the retry chain.
            PF_Authentication.UpdateDisplayName(triedName, MoveToMainMenu, TryUpdateName);
        }
        else
        {
            Singleton<DialogCanvasController>.Instance.RequestErrorPrompt("Error Occured", "Try restarting the game", true, null);
        }
    }
    void HandleOnLoginFail(string message, MessageDisplayStyle style)
    {
        Debug.LogError(message);
        // Every login failure is shown to the player as a connectivity problem.
        Singleton<DialogCanvasController>.Instance.RequestInfoDialog("No internet", "Check your internet connection", false, false);
    }

    void InitializeGooglePlay()
    {

        debugText.text += "Google init started \n";
        // Requests the "profile" OAuth scope and a server auth code without forcing a refresh. The
        // lines it adds to debugText mark the start and end of initialization.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .AddOauthScope("profile")
            .RequestServerAuthCode(false)
            .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();

        debugText.text += "Google init ended \n";
    }

    void HandleOnPhotonAuthenticationSuccess(string message, MessageDisplayStyle style)
    {
        // The StartLogin loop sees this on its next check, within five seconds.
        isConnecting = true;

        controlPanel.SetActive(false);
        progressPanel.SetActive(true);
    }
    public override void OnConnectedToMaster()
    {


        // Fires when the Photon connection reaches the master server, independently of the PlayFab
        // login-success path above.
        PunBehaviourSingleton<SceneController>.Instance.RequestSceneChange(SceneController.GameScenes.SmallMainMenu_quavitia);
    }
    void HandleOnPhotonAuthenticationFail(string message, MessageDisplayStyle style)
    {
        // Only logs the failure. Because isConnecting stays false, StartLogin keeps retrying.
        Debug.Log(message);
    }
}
