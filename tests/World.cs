using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh through the example's own scene builders and drives it as a player would.
/// </summary>
public abstract class World : IDisposable
{
    static bool registered;

    protected World()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        if (!registered) { Scenes.Register(); registered = true; }
    }

    public void Dispose() => Engine.Reset();

    /// <summary>Loads the Launcher and waits for the device-id sign-in to reach the main menu.</summary>
    protected static void StartToMainMenu()
    {
        SceneManager.LoadScene("Launcher");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SmallMainMenu_quavitia" && PhotonNetwork.connected, 20));
        Engine.RunSeconds(1);
    }

    protected const string Canvas = "Gameplay/GameplayCanvas/", Lobby = Canvas + "Lobby/", Dialogs = "Managers/DialogCanvas/";

    protected static GameplayController Game => GameplayController.Instance;

    /// <summary>From the main menu to the map's lobby: a name, Play, the game mode.</summary>
    protected static void EnterLobby(string mode, int mapSeed = 0)
    {
        Type(Dialogs + "NamePrompt/NameInput", "Rambo");
        Click(Dialogs + "NamePrompt/ConfirmButton");
        Engine.RunSeconds(1);
        Click("MainCanvas/PlayButton");
        UnityEngine.Random.InitState(mapSeed);
        Click(Dialogs + "GameModePanel/" + mode + "Button");
        Assert.True(Engine.RunUntil(() => Find(Lobby + "Slot0").activeSelf, 10));
    }

    protected static void ReadyAndPlay()
    {
        Click(Lobby + "ReadyButton");
        Assert.True(Engine.RunUntil(() => Game.gameState == GameplayController.GameState.GameRunning, 15));
    }

    /// <summary>Escape, Yes, and the main menu within the given seconds of game time.</summary>
    protected static void LeaveToMainMenu(float seconds = 5)
    {
        Run("key Escape");
        Click(Dialogs + "ConfirmPrompt/YesButton");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SmallMainMenu_quavitia", seconds));
    }

    protected static void Click(string path) => Run("click " + path);
    protected static void Type(string path, string text) => Run("type " + path + " " + text);
    protected static void Run(string command) => Assert.True(EngineConsole.Execute(command));
    protected static string Screen(string path = null) => EngineConsole.Show(path);
    protected static GameObject Find(string path) => EngineConsole.FindPath(path);
    protected static T Get<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>Signs another player in through the client API, names them and sets their rank points, then signs the device back in.</summary>
    protected static void OtherPlayer(string id, string displayName, int rankPoints = 0)
    {
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = id, CreateAccount = true }, r =>
        {
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, null, null);
            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
            {
                Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "RankPoints", Value = rankPoints } }
            }, null, null);
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = false }, null, null);
        }, null);
        Engine.RunFrames(20);
    }

    protected static void NoExceptions() => Assert.Empty(Engine.Exceptions.Select(e => e.ToString()));
}
