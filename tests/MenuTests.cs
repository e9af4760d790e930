/*
 * Walks the main menu after sign-in: Facebook and Google sign-in buttons, account linking, the
 * display-name prompt, buying horns and colours with gold, opening a chest, leaderboard paging,
 * settings and the ram choice. Each test clicks UI paths, lets simulated time pass, then checks
 * screen dumps, widget state or the PF_PlayerData fields those actions update.
 */
using System.Linq;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
    /// <summary>
    /// Loads the launcher and signs in with the given launcher button. It then opens the account
    /// panel, whose link labels show which provider was used.
    /// </summary>
    static void SignInWith(string button)
    {
        SceneManager.LoadScene("Launcher");
        // One frame lets the launcher scene's objects exist before the click.
        Engine.Frame();
        Click("LauncherCanvas/ControlPanel/" + button);
        Engine.RunSeconds(3);
        Click("MainCanvas/TopPanel/AccountButton");
    }

    [Fact]
    public void FacebookButtonSignsInWithFacebook()
    {
        SignInWith("FacebookButton");
        Assert.Contains("\"Unlink Facebook\"", Screen(Dialogs + "AccountPanel"));
    }

    [Fact]
    public void GoogleButtonSignsInWithGoogle()
    {
        SignInWith("GoogleButton");
        Assert.Contains("\"Unlink Google\"", Screen(Dialogs + "AccountPanel"));
    }

    [Fact]
    public void MainMenuLoadsThePlayersData()
    {
        StartToMainMenu();
        string screen = Screen("MainCanvas");
        Assert.Contains("ChestSlot0 [sprite ChestSlotFilled]", screen);
        Assert.Contains("ChestSlot1 [sprite ChestSlotEmpty]", screen);
        Assert.Contains("GoldText \"100\"", screen);
        // Ordering the keys makes the check independent of dictionary order. Exactly these three
        // statistics are loaded.
        Assert.Equal(new[] { "Deaths", "Kills", "RankPoints" }, PF_PlayerData.playerStatistics.Keys.OrderBy(k => k));
        Assert.Equal("Unnamed", Get<TMP_Text>("MainCanvas/TopPanel/NameDisplay/Name").text);
    }

    [Fact]
    public void NamePromptSetsTheDisplayName()
    {
        StartToMainMenu();
        Type(Dialogs + "NamePrompt/NameInput", "Bob");
        Click(Dialogs + "NamePrompt/ConfirmButton");
        // A three-letter name is refused with an error that mentions "at least 4". The prompt
        // stays open for the next try.
        Assert.Contains("at least 4", Screen(Dialogs + "ErrorPrompt"));
        Click(Dialogs + "ErrorPrompt/CloseButton");

        Type(Dialogs + "NamePrompt/NameInput", "Bobby");
        Click(Dialogs + "NamePrompt/ConfirmButton");
        Engine.RunSeconds(1);
        Assert.Equal("Bobby", Get<TMP_Text>("MainCanvas/TopPanel/NameDisplay/Name").text);
        // The trailer is "#" followed by the PlayFab id from index 12 to the end.
        Assert.Equal("#" + PF_PlayerData.playFabID.Substring(12), Get<TMP_Text>("MainCanvas/TopPanel/NameDisplay/Trailer").text);
        Assert.False(Find(Dialogs + "NamePrompt").activeSelf);
        Assert.False(Find(Dialogs + "InfoDialog").activeSelf);
        Click("MainCanvas/TopPanel/AccountButton");
        Assert.Contains("Name \"Bobby\"", Screen(Dialogs + "AccountPanel"));
    }

    [Fact]
    public void TakenNameIsUnavailable()
    {
        StartToMainMenu();
        // The other account's name is "Taken" plus this player's id tail from index 12. Typing
        // "Taken" must therefore be refused, and PlayerName stays null.
        OtherPlayer("other", "Taken" + PF_PlayerData.playFabID.Substring(12));
        Click("MainCanvas/TopPanel/AccountButton");
        Click(Dialogs + "AccountPanel/ChangeNameButton");
        Type(Dialogs + "NamePrompt/NameInput", "Taken");
        Click(Dialogs + "NamePrompt/ConfirmButton");
        Engine.RunSeconds(1);
        Assert.Contains("\"Name unavailable\"", Screen(Dialogs + "ErrorPrompt"));
        Assert.Null(PF_PlayerData.PlayerName);
    }

    [Fact]
    public void AccountPanelLinksAndUnlinks()
    {
        StartToMainMenu();
        Click("MainCanvas/TopPanel/AccountButton");
        Click(Dialogs + "AccountPanel/FacebookButton");
        // Both link requests go out before any time passes. After one second both panels read
        // "Unlink".
        Click(Dialogs + "AccountPanel/GoogleButton");
        Engine.RunSeconds(1);
        Assert.Contains("\"Unlink Facebook\"", Screen(Dialogs + "AccountPanel"));
        Assert.Contains("\"Unlink Google\"", Screen(Dialogs + "AccountPanel"));

        // A second click on a linked provider unlinks it. The label and linkedWithFacebook both
        // change back.
        Click(Dialogs + "AccountPanel/FacebookButton");
        Engine.RunSeconds(1);
        Assert.Contains("\"Link with Facebook\"", Screen(Dialogs + "AccountPanel"));
        Assert.False(PF_PlayerData.linkedWithFacebook);
    }

    [Fact]
    public void BuyingAPartChargesGoldAndSavesTheLook()
    {
        StartToMainMenu();
        const string Items = "MainCanvas/CustomisationPanel/Items/";
        // The first horn item can't be bought. Two steps forward reach an item priced 80.
        Assert.False(Get<Button>(Items + "BuyButton").interactable);
        Click(Items + "NextButton");
        Click(Items + "NextButton");
        Assert.Equal("80", Get<TMP_Text>(Items + "BuyButton/PricePanel/Price").text);
        // Buying the first colour first lowers the gold. Gold ends at 10 after the 40-gold horn,
        // so the colour cost 100 - 40 - 10 = 50. That leaves 50, too little for the 80 item.
        EngineConsole.Click(Find("MainCanvas/ColorPanel/Grid").transform.GetChild(0).gameObject);
        Click(Dialogs + "ConfirmPrompt/YesButton");
        Engine.RunSeconds(1);
        Click(Items + "BuyButton");
        Assert.Contains("enough Ram Gold", Screen(Dialogs + "ErrorPrompt"));
        Click(Dialogs + "ErrorPrompt/CloseButton");
        Engine.RunSeconds(1);

        Click(Items + "PreviousButton");
        Click(Items + "BuyButton");
        Assert.Contains("40 Ram Gold", Screen(Dialogs + "ConfirmPrompt"));
        Click(Dialogs + "ConfirmPrompt/YesButton");
        Engine.RunSeconds(1);
        Assert.Equal("10", Get<TMP_Text>("MainCanvas/TopPanel/GoldPanel/GoldText").text);
        Assert.Contains(1, PF_PlayerData.ownedHorns);
        Assert.False(Get<Button>(Items + "BuyButton").interactable);
        // The bought horn, id 1, is both owned and equipped, and its buy button is disabled.
        Assert.Equal(1, PF_PlayerData.currentHornsID);
    }

    [Fact]
    public void ColourGridSellsAndTintsColours()
    {
        StartToMainMenu();
        Transform grid = Find("MainCanvas/ColorPanel/Grid").transform;
        GameObject unowned = grid.GetChild(0).gameObject;
        EngineConsole.Click(unowned);
        Click(Dialogs + "ConfirmPrompt/YesButton");
        Engine.RunSeconds(1);
        // Once the colour is owned, the cell's first child is hidden.
        Assert.False(unowned.transform.GetChild(0).gameObject.activeSelf);

        EngineConsole.Click(unowned);
        // Clicking an owned cell buys nothing; it tints Ram0's wool with the cell's colour.
        Assert.Equal(unowned.GetComponent<Image>().color, Get<Renderer>("Player/Ram0/Wool").material.color);
    }

    [Fact]
    public void ChestOpensIntoGoldAndColour()
    {
        StartToMainMenu();
        Click("MainCanvas/RewardsPanel/OpenChestButton");
        Engine.RunSeconds(2);
        // Four taps open the chest. Its gold and colour items must then each be clicked to collect
        // them.
        for (int i = 0; i < 4; i++) Click("Chest(Clone)");
        Engine.RunSeconds(3);
        Click("GoldItem(Clone)");
        Click("ColorItem(Clone)");
        Engine.RunSeconds(3);

        Assert.Null(Find("Chest(Clone)"));
        // Gold goes from 100 to 150, and no chests remain, so the open button is disabled.
        Assert.Equal("150", Get<TMP_Text>("MainCanvas/TopPanel/GoldPanel/GoldText").text);
        Assert.Equal(0, PF_PlayerData.GetOwnedChestCount());
        Assert.False(Get<Button>("MainCanvas/RewardsPanel/OpenChestButton").interactable);
        NoExceptions();
    }

    [Fact]
    public void ChestWhoseUnlockFailsOpensOnTheNextTap()
    {
        StartToMainMenu();
        Click("MainCanvas/RewardsPanel/OpenChestButton");
        Engine.RunSeconds(2);
        PlayFabTitle.Unreachable = true;
        // These taps fall while the title is unreachable, so no reward appears. One more tap after
        // the link returns must still open the chest.
        for (int i = 0; i < 4; i++) Click("Chest(Clone)");
        Engine.RunSeconds(1);
        PlayFabTitle.Unreachable = false;
        Assert.Null(Find("GoldItem(Clone)"));
        Click("Chest(Clone)");
        Engine.RunSeconds(3);
        Assert.NotNull(Find("GoldItem(Clone)"));
        NoExceptions();
    }

    [Fact]
    public void LeaderboardShowsRowsAroundThePlayerAndPages()
    {
        StartToMainMenu();
        Click("MainCanvas/LeaderboardButton");
        Engine.RunSeconds(1);
        Assert.Equal("23", Get<TMP_Text>("MainCanvas/LeaderboardPanel/OwnRank").text);
        Transform content = Find("MainCanvas/LeaderboardPanel/ScrollView/Content").transform;
        int rows = content.childCount;
        // The player's rank is 23, and the row above it, position 22, shows a name and a "#"
        // trailer.
        Assert.Contains("Position \"22\"\n        Name \"Dolly\"\n        Trailer \"#8D86\"", Screen("MainCanvas/LeaderboardPanel"));

        // A normalized vertical position of 1 is the top of the list. Scrolling there must fetch
        // more rows.
        Get<ScrollRect>("MainCanvas/LeaderboardPanel/ScrollView").verticalNormalizedPosition = 1f;
        Engine.RunSeconds(2);
        Assert.True(content.childCount > rows);
    }

    [Fact]
    public void SettingsSwapMusicAndFonts()
    {
        StartToMainMenu();
        Click("MainCanvas/SettingsPanel/MusicButton");
        Engine.RunSeconds(1);
        Assert.Equal(0f, AudioManager.Instance.musicSourceVolume);
        Assert.Equal("MusicOff", Get<Image>("MainCanvas/SettingsPanel/MusicButton").sprite.name);
        Click("MainCanvas/SettingsPanel/MusicButton");
        Engine.RunSeconds(1);
        // Each music click toggles the volume between 0 and 1 and swaps the button sprite.
        Assert.Equal(1f, AudioManager.Instance.musicSourceVolume);

        Click("MainCanvas/SettingsPanel/FontToggle");
        Assert.Equal("Bold", Get<TMP_Text>("MainCanvas/SettingsPanel/FontToggle/Label").font.name);
    }

    [Fact]
    public void MenuRamsWanderAndTheRamChoiceShows()
    {
        StartToMainMenu();
        Vector3 start = Find("MenuRam0").transform.position;
        Engine.RunSeconds(3);
        // The menu rams move by themselves within three seconds.
        Assert.NotEqual(start, Find("MenuRam0").transform.position);

        Click("MainCanvas/SettingsPanel/NextRamButton");
        Assert.True(Find("Player/Ram1").activeSelf);
        Assert.False(Find("Player/Ram0").activeSelf);
        // The next-ram button shows Ram1, hides Ram0 and stores index 1.
        Assert.Equal(1, GameController.Instance.currentRamIndex);
    }
}
