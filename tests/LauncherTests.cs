/*
 * Checks both launcher outcomes. A normal start reaches the main menu with 100 gold, a usable Play
 * button and a PlayFab id. An unreachable title keeps the launcher scene and shows a "No internet"
 * dialog.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LauncherTests : World
{
    [Fact]
    public void DeviceIdSignInReachesTheMainMenu()
    {
        StartToMainMenu();

        Assert.Contains("GoldText \"100\"", Screen("MainCanvas"));
        Assert.True(Get<Button>("MainCanvas/PlayButton").interactable);
        Assert.False(string.IsNullOrEmpty(PF_PlayerData.playFabID));
        NoExceptions();
    }

    [Fact]
    public void FailedSignInShowsNoInternet()
    {
        PlayFabTitle.Unreachable = true;
        SceneManager.LoadScene("Launcher");
        // Two simulated seconds are enough for the failed sign-in to settle. The scene is then
        // still the launcher, not the menu.
        Engine.RunSeconds(2);

        Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
        Assert.Contains("\"No internet\"", Screen("Managers/DialogCanvas/InfoDialog"));
    }
}
