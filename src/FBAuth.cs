using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.Networking;

public class FBAuth : MonoBehaviour
{
    private string _message;

    private List<string> perms = new List<string>() { "public_profile", "email" };

    private Dictionary<string, string> FBData = new Dictionary<string, string>();

    private void AuthCallback(ILoginResult result) // triggers whenever facebook returns with the result of our login
    {
        if (FB.IsLoggedIn) 
        {
            //Get the access token from inside the result object and call GetFacebookInfo

            var aToken = AccessToken.CurrentAccessToken;
            // The profile request and the PlayFab login run in parallel, so neither callback is
            // guaranteed to arrive before the other.
            FB.API("/me?fields=id,name", HttpMethod.GET, GetFacebookInfo);

            //Adding a login request that creates an account and then logs in
                PlayFab.ClientModels.LoginWithFacebookRequest fbRequest = new PlayFab.ClientModels.LoginWithFacebookRequest();
                // CreateAccount makes a first Facebook login create the PlayFab account instead of
                // failing.
                fbRequest.CreateAccount = true;

                fbRequest.AccessToken = aToken.TokenString;
                PlayFab.PlayFabClientAPI.LoginWithFacebook(fbRequest, OnPlayfabFacebookAuthComplete, OnPlayfabFacebookAuthFailed);
            // Waits a fixed time instead of waiting on the callbacks; if the profile reply is
            // slower, FBData has no "name" key yet.
            StartCoroutine(RunGameDelayed());
        }
        else
        {
            Debug.Log("User cancelled login"); //When we cancel the login in the dialog
        }
    }

    //Use another dictionary to store user information
    public void GetFacebookInfo(IResult result) 
    {
        if (result.Error == null)
        {
            foreach (KeyValuePair<string, object> item in result.ResultDictionary)
	        {
                // Null values are stored as empty strings, so later lookups never yield null for a
                // returned key.
                FBData[item.Key] = item.Value == null ? string.Empty : item.Value.ToString();
	        }
        }
        else
        {
            Debug.Log(result.Error);
        }
    }

    private void Awake()
    {
        // Persisting across scene loads keeps the login callbacks and the coroutine alive after
        // the scene changes.
        DontDestroyOnLoad(gameObject);
        if (!FB.IsInitialized)
        {
            // Init is asynchronous, so ActivateApp must wait for InitCallback.
            FB.Init(InitCallback, OnHideUnity); //the only time we can guarantee the order is to use callbacks
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback() 
    {
        if (FB.IsInitialized) //everytime we activate the app.
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown) //turning off the game when facebook opens the app
    {
        if (!isGameShown) 
        {
            // Pausing game time while Facebook covers the game stops play continuing unseen.
            Time.timeScale = 0; //Set the timescale to 0
        }
        else
        {
            Time.timeScale = 1; //resume the scale when the game is showing back
        }
    }

    private void OnPlayfabFacebookAuthComplete (PlayFab.ClientModels.LoginResult result) 
    {
        SetMessage("PlayFab Facebook Auth Complete.");
        PF_PlayerData.playFabID = result.PlayFabId;
    }

    private void OnPlayfabFacebookAuthFailed (PlayFab.PlayFabError error) 
    {
        SetMessage("PlayFab Facebook Auth Failed: " + error.GenerateErrorReport(), true);
    }

    private void SetMessage(string message, bool error = false)
    {
        _message = message;
        
        if (error)
        {
            Debug.LogError(_message);
        }
        else{
            Debug.Log(_message);
        }
    }

    public void FBLogin()
    {
        //Facebook login
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    IEnumerator RunGameDelayed() 
    {
        yield return new WaitForSeconds(1.5f);

        //Now set the player's name to their Facebook Name which was collected earlier
        PF_PlayerData.SetUserData(new Dictionary<string, string>()
        {
            {"name", FBData["name"]}
        });
    }
}
