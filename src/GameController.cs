/*
 * Keeps one persistent game-wide controller holding settings, name rules and a random name pool,
 * and offers Google Play setup and player name checks. A second copy destroys its parent object.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System;
using DG.Tweening;

public class GameController : Singleton<GameController>
{

    public int currentRamIndex;
    //game version name
    public string _gameVersion = "290482903";

    //game settings
    public GameSettings gameSettings = new GameSettings();

    //random names
    public List<string> randomNames = new List<string> { "Ramstein", "Ramen", "Ramuald", "Ramon", "Karamban", "Rameo" };

    //name parameters
    public int minNameLength = 4;
    public int maxNameLength = 20;

    //dev mode
    public bool devModeEnabled = true;



    public override void Awake()
    {
        if (instance == null)
        {
            // Keeps the parent object across scene loads.
            DontDestroyOnLoad(transform.parent);
        }
        else
        {
            // Destroy is deferred to the end of the frame, so DOTween.Init and base.Awake below
            // still run on the copy.
            Destroy(transform.parent.gameObject);
        }

        DOTween.Init();
        base.Awake();
    }

    #region Google Play

    private void InitializeGooglePlay()
    {
        // Requests the profile OAuth scope and a server auth code, then activates the Play Games
        // platform with debug logging on.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .AddOauthScope("profile")
            .RequestServerAuthCode(false)
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;

        PlayGamesPlatform.Activate();
    }



    #endregion

    #region Name validation

    //returns a random name
    public string GetRandomName()
    {
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to Count
        // - 1 can come back; an empty list throws.
        return randomNames[UnityEngine.Random.Range(0, randomNames.Count)];
    }

    public string GetNameTrailer()
    {
        // Appends the PlayFab player id after a hash sign.
        return "#" + PF_PlayerData.playFabID;
    }

    //if name's length is correct, returns true. Otherwise provides feedback to user's and returns false.
    public bool ValidateName(string name)
    {
        // Bounds are inclusive and read through Instance: with 4 and 20, a 3-character name fails
        // and 4 or 20 characters pass.
        if (name.Length >= Instance.minNameLength && name.Length <= Instance.maxNameLength)
        {
            return true;
        }
        else
        {
            Singleton<DialogCanvasController>.Instance.RequestErrorPrompt("Error", "Name needs to have at least " + Instance.minNameLength
                + " and at most " + Instance.maxNameLength + " characters.");
            return false;

        }
    }

    #endregion
}
