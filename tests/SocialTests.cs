/*
 * Checks what a player sees of chat and achievements. In the first test, a second chat client
 * acting as a friend watches the device player's status move from main menu to lobby, and the
 * lobby chat echoes a typed message under the full display name. The second test grants
 * achievements from lever-hit RPCs and a won round, then opens them in the main menu.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests : World
{
    /// <summary>A friend's own chat client, recording the statuses it hears.</summary>
    class Friend : IChatClientListener
    {
        public readonly ChatClient client;
        public readonly Dictionary<string, int> statuses = new Dictionary<string, int>();
        public Friend(string name, string watched)
        {
            // Friend connects under its own name and waits three frames. It then services the
            // client so the connection completes, and adds the watched user as a friend.
            client = new ChatClient(this);
            client.Connect("local", "1.0", new ExitGames.Client.Photon.Chat.AuthenticationValues(name));
            Engine.RunFrames(3);
            client.Service();
            client.AddFriends(new[] { watched });
        }
        public void DebugReturn(DebugLevel level, string message) { }
        public void OnChatStateChange(ChatState state) { }
        public void OnConnected() { }
        public void OnDisconnected() { }
        public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
        public void OnPrivateMessage(string sender, object message, string channelName) { }
        public void OnSubscribed(string[] channels, bool[] results) { }
        public void OnUnsubscribed(string[] channels) { }
        /// <summary>
        /// Only the latest status per user is kept.
        /// </summary>
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message) => statuses[user] = status;
    }

    [Fact]
    public void ChatConnectsAsTheFullNameAndTracksFriends()
    {
        OtherPlayer("friend", "Buddy0001");
        string me = null;
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true }, r =>
        {
            // The display name joins Alice with the PlayFabId from its thirteenth character on;
            // the chat identity asserted below is this same string.
            me = "Alice" + r.PlayFabId.Substring(12);
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = me }, null, null);
            PlayFabClientAPI.AddFriend(new AddFriendRequest { FriendTitleDisplayName = "Buddy0001" }, null, null);
        }, null);
        // Twenty frames let the sign-in callback set me before the Friend watches it.
        Engine.RunFrames(20);
        var buddy = new Friend("Buddy0001", me);

        StartToMainMenu();
        Engine.RunSeconds(1);
        // Servicing the friend's client delivers the status updates sent since it last ran.
        buddy.client.Service();
        Assert.Equal((int)FriendEntry.UserStatus.InMainMenu, buddy.statuses[me]);
        buddy.client.SetOnlineStatus(ChatUserStatus.Playing);
        Engine.RunSeconds(0.5f);
        // The friend's Playing status reaches the game as a tag on the first friend list entry.
        Assert.Equal(new List<string> { "Playing" }, PF_FriendsData.FriendList[0].Tags);

        EnterLobby("Deathmatch");
        buddy.client.Service();
        Assert.Equal((int)FriendEntry.UserStatus.InLobby, buddy.statuses[me]);
        const string Input = "Gameplay/GameplayCanvas/RamChatHolder/RamChat/MainPanel/MessageInput";
        // Typing an empty message first must add no line: only Hello appears.
        Type(Input, "");
        Type(Input, "Hello");
        Engine.RunFrames(3);
        Transform messages = Find("Gameplay/GameplayCanvas/RamChatHolder/RamChat/MainPanel/TextPanel").transform;
        Assert.Equal(1, messages.childCount);
        Assert.Equal(me + ": Hello", messages.GetChild(0).GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void LeverHitsAndAWinGrantAchievementsTheMenuShows()
    {
        StartToMainMenu();
        EnterLobby("Deathmatch");
        Click(Lobby + "AddBotButton");
        // Four lever hits, sent to every client, earn LeverMaster before the round starts.
        for (int i = 0; i < 4; i++) PlayerAchievementListener.Instance.photonView.RPC("IncrementLeverHitCount", PhotonTargets.All);
        Engine.RunSeconds(1);
        Assert.Contains("Name \"LeverMaster\"", Screen(Dialogs + "SmallAchievementView"));
        Assert.Equal(new[] { "LeverMaster" }, PF_PlayerData.ownedAchievements);
        ReadyAndPlay();
        // With the added bot, the round is given up to 70 seconds of game time to end.
        Assert.True(Engine.RunUntil(() => Game.gameState == GameplayController.GameState.GameEnded, 70));
        Engine.RunSeconds(1);
        Assert.Contains("Name \"Champion\"", Screen(Dialogs + "SmallAchievementView"));
        Assert.Equal(new[] { "LeverMaster", "Champion" }, PF_PlayerData.ownedAchievements);

        Run("key Escape");
        Click(Dialogs + "ConfirmPrompt/YesButton");
        Assert.True(Engine.RunUntil(() => Find("MainCanvas/AchievementsPanel/Champion") != null, 10));
        Engine.RunSeconds(1);
        // Both achievements appear in the order they were granted.
        Assert.Contains("LeverMaster [sprite LeverMaster] [button]\n  Champion [sprite Champion] [button]", Screen("MainCanvas/AchievementsPanel"));
        Click("MainCanvas/AchievementsPanel/Champion");
        Assert.Contains("Description \"Win a round.\"", Screen(Dialogs + "AchievementView"));
    }
}
