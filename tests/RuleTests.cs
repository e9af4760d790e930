/*
 * Checks rules of the game's own classes from a fresh main menu: leaderboard positions, refused
 * purchases, singleton managers, popup hide actions and material sets. Each test runs the engine
 * for some game time before asserting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Rules of the game's own classes that the jobs rest on.</summary>
public class RuleTests : World
{
    [Fact]
    public void LeaderboardPositionMovesCurrentIntoPrevious()
    {
        StartToMainMenu();
        int first = PF_PlayerData.playerDisplayData.CurrentLeaderboardPosition;
        OtherPlayer("leader", "Leader0001", 500);
        PF_PlayerData.GetUserLeaderboardPosition("RankPoints", 1);
        Engine.RunSeconds(0.5f);
        // The old current position must move into the previous one.
        Assert.Equal(first, PF_PlayerData.playerDisplayData.PreviousLeaderboardPosition);
        // With a 500-point player added, the device player is expected one place lower, e.g. 1
        // becomes 2.
        Assert.Equal(first + 1, PF_PlayerData.playerDisplayData.CurrentLeaderboardPosition);
    }

    [Fact]
    public void PurchaseWithoutGoldIsRefused()
    {
        StartToMainMenu();
        PF_PlayerData.PurchaseCustomizableObject("horns", 3);
        Engine.RunSeconds(0.5f);
        Assert.Contains("PurchaseItem", Screen(Dialogs + "ErrorPrompt"));
        Assert.DoesNotContain(3, PF_PlayerData.ownedHorns);
        PF_PlayerData.GetUserInventory(false);
        Engine.RunSeconds(0.5f);
        // Re-reading the inventory shows the 100 GO untouched, so the refusal spent nothing.
        Assert.Equal(100, PF_PlayerData.virtualCurrency["GO"]);
    }

    [Fact]
    public void ASecondLauncherKeepsTheFirstManagers()
    {
        StartToMainMenu();
        GameController first = GameController.Instance;
        SceneManager.LoadScene("Launcher");
        Engine.RunFrames(2);
        // The second Launcher's managers must give way: one GameController remains, and it is the
        // first.
        Assert.Single(Object.FindObjectsOfType<GameController>());
        Assert.Same(first, GameController.Instance);
    }

    [Fact]
    public void HiddenPopupRunsItsHideActionOnce()
    {
        StartToMainMenu();
        int hidden = 0;
        DialogCanvasController.Instance.RequestErrorPrompt("Oops", "Something", true, () => hidden++);
        Engine.RunSeconds(0.5f);
        Click(Dialogs + "ErrorPrompt/CloseButton");
        // Closing only starts the hide; the action runs once the popup is gone, and a later hide
        // adds nothing.
        Assert.Equal(0, hidden);
        Engine.RunSeconds(0.5f);
        Assert.Equal(1, hidden);
        DialogCanvasController.Instance.HideErrorPrompt(0);
        Engine.RunSeconds(0.5f);
        Assert.Equal(1, hidden);
    }

    [Fact]
    public void MaterialSetsLoadUntilTheFirstMissingOne()
    {
        StartToMainMenu();
        Assert.Equal(3, MaterialData.MaterialSets.Count);
        Assert.Equal(new[] { "Set0Wool", "Set1Wool", "Set2Wool" }, MaterialData.MaterialSets.Select(m => m.Wool.name));
        NoExceptions();
    }
}
