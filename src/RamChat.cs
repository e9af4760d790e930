/*
 * Keeps one Photon Chat client alive across scene loads and ties it to PlayFab data and the game's
 * scenes. A successful GetAccountInfo call starts the connection under the player's name, and
 * Update pumps the client so its listener callbacks run here. Each scene load picks a channel: the
 * current Photon room on the three maps, or "Global" in the main menu once connected. Incoming
 * messages become fading rows stacked up from the panel's bottom. After GetFriendList succeeds,
 * friends are registered and asked for status by private "cmd@status" messages, and reported
 * statuses go to friend tags and OnFriendStatusChange.
 */
using DG.Tweening;
using ExitGames.Client.Photon.Chat;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class RamChat : MonoBehaviour, IChatClientListener, IPointerClickHandler
{
    #region PUBLIC FIELDS
    /// <summary>
    /// App id and version passed to ChatClient.Connect on every join.
    /// </summary>
    public string chatAppId;
    public string chatAppVersion;

    public GameObject ChatMessageInstancePrefab;
    public GameObject TextPanel;
    public GameObject MainPanel;

    public Button SendButton;
    public InputField MessageInputField;

    public UnityEvent OnConnectedToChat;

    /// <summary>
    /// Raised from OnStatusUpdate with a friend's display name, new status and the message attached
    /// to that status, such as a room name.
    /// </summary>
    public static UnityAction<string, FriendEntry.UserStatus, string> OnFriendStatusChange;
    #endregion

    #region PRIVATE FIELDS
    ChatClient RamChatClient;
    /// <summary>
    /// Rows on screen, oldest first; new rows are appended, and ShowMessages lays them out starting
    /// from the end.
    /// </summary>
    List<GameObject> ChatMessages = new List<GameObject>();
    List<string> friends = new List<string>();
    /// <summary>
    /// Height of one row, and the spacing step between rows in ShowMessages.
    /// </summary>
    [HideInInspector] public float ChatMessageInstanceHeight = 20;
    /// <summary>
    /// Empty means no channel, and sending needs it to be non-empty. It is set as soon as a
    /// subscribe is requested, not when OnSubscribed confirms it.
    /// </summary>
    string currentChannelName = string.Empty;
    bool IsConnected;
    bool IsActive;
    /// <summary>
    /// Panel size read in Initialize at each join; row sizing and the overflow check use these
    /// values, not the panel's live size.
    /// </summary>
    float TextPanelHeight;
    float TextPanelWidth;
    string userID;
    #endregion

    #region MONOBEHAVIOUR METHODS
    public void Awake()
    {
        // Assigning a new event here drops any listeners set in the Inspector, so listeners must
        // be added from code after Awake.
        OnConnectedToChat = new UnityEvent();
        PF_FriendsData.onCurrentStatusChange.AddListener(UpdateStatus);
        // Kept across scene loads, so the client, the channel and the rows persist while
        // OnSceneLoaded switches channels.
        DontDestroyOnLoad(this.gameObject);
    }
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
    }
    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }
    private void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle displayStyle)
    {
        // Account info arriving starts a connection when none is established; IsConnected turns
        // true only in OnConnected, so a repeat call while still connecting joins again.
        if (method == PlayFabAPIMethods.GetAccountInfo)
        {
            if(IsConnected == false)
            {
                JoinChat();
            }            
        }

        if (method == PlayFabAPIMethods.GetFriendList)
        {
            BindFriendsWithChat();
        }
    }
    #endregion

    #region CONNECTION METHODS
    public void JoinChat()
    {
        Initialize();

        // A client still connecting from an earlier join is let go before its replacement.
        if (RamChatClient != null) RamChatClient.Disconnect();
        RamChatClient = new ChatClient(this);
        // The region is fixed; userID, the player's full name, becomes the chat identity that
        // private messages are addressed to.
        RamChatClient.ChatRegion = "EU";
        RamChatClient.Connect(chatAppId, chatAppVersion, new AuthenticationValues(userID));

    }
    private void Initialize()
    {
        userID = PF_PlayerData.FullPlayerName;
        TextPanelHeight = TextPanel.GetComponent<RectTransform>().rect.height;
        TextPanelWidth = TextPanel.GetComponent<RectTransform>().rect.width;

        // Runs on every JoinChat, so a reconnect adds another onEndEdit listener; the extra ones
        // find the field already emptied by the first, so a message is still sent once.
        MessageInputField.onEndEdit.AddListener((string a) =>
        {
            InputFieldEdited(MessageInputField);
        });
    }
    #endregion

    #region PHOTON INTERFACE METHODS
    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
        if (level == ExitGames.Client.Photon.DebugLevel.ERROR)
        {
            Debug.LogError(message);
        }
        else if (level == ExitGames.Client.Photon.DebugLevel.WARNING)
        {
            Debug.LogWarning(message);
        }
        else
        {
            Debug.Log(message);
        }
    }

    public void OnChatStateChange(ChatState state)
    {
    }
    /// <summary>
    /// The waiting coroutines poll IsConnected every frame, so setting it here releases them.
    /// </summary>
    public void OnConnected()
    {
        IsConnected = true;
        Debug.Log("Connected to RamChat!");

        if(OnConnectedToChat != null)
        {
            OnConnectedToChat.Invoke();
        }
    }
    public void OnDisconnected()
    {
        IsConnected = false;
        Debug.Log("Disconnected from RamChat");
    }
    /// <summary>
    /// senders and messages are parallel arrays. Each entry becomes a row: its text is set, it is
    /// sized and parented, it starts fading, it is appended, and the whole stack is laid out again.
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        for (int i = 0; i < senders.Length; i++)
        {
            Debug.Log(senders[i] + ": " + messages[i]);

            GameObject ChatMessage = Instantiate(ChatMessageInstancePrefab);
            ChatMessage.GetComponentInChildren<Text>().text = senders[i] + ": " + messages[i];
            SetChatMessageInstance(ref ChatMessage);
            ChatMessages.Add(ChatMessage);

            ShowMessages();
        }
    }
    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        // Only the exact text "cmd@status" is acted on: the receiver republishes its own status,
        // which reaches the asker as OnStatusUpdate. Any other private message is ignored.
        string response = (string)message;
        if (response == "cmd@status")
        {
            UpdateStatus();
        }
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        Debug.Log("Status change for: " + user + " to: " + status);
        // Friends are matched by TitleDisplayName; updates for users missing from the PlayFab
        // friend list are dropped.
        FriendInfo friend = PF_FriendsData.FriendList.Find(x => x.TitleDisplayName == user);

        if(friend !=null)
        {
            string state = GetStatusString( status);
           
            PF_FriendsData.SetFriendTagStatus(ref friend, state);

            if (OnFriendStatusChange != null)
            {
                OnFriendStatusChange.Invoke(friend.TitleDisplayName, (FriendEntry.UserStatus)status, (string)message);
            }
        }       
    }
    /// <summary>
    /// Status values outside the four cases give an empty string.
    /// </summary>
    private string GetStatusString(int status)
    {
        string result = string.Empty;
        switch ((FriendEntry.UserStatus)status)
        {
            case FriendEntry.UserStatus.InLobby:
                result = FriendEntry.UserStatus.InLobby.ToString();
                break;
            case FriendEntry.UserStatus.InMainMenu:
                result = FriendEntry.UserStatus.InMainMenu.ToString();
                break;
            case FriendEntry.UserStatus.Offline:
                result = FriendEntry.UserStatus.Offline.ToString();
                break;
            case FriendEntry.UserStatus.Playing:
                result = FriendEntry.UserStatus.Playing.ToString();
                break;
        }
        return result;
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {

        foreach (string channel in channels)
        {
            Debug.Log("subscribed to " + channel + "!");
        }
    }
    public void OnUnsubscribed(string[] channels)
    {
        foreach (string channel in channels)
        {
            Debug.Log("unsubscribed from " + channel + "!");
        }
    }
    #endregion

    private void Update()
    {
        // Service must run regularly for the client to send, receive and dispatch; every listener
        // method here is called from it on the main thread.
        if (RamChatClient != null)
        {
            RamChatClient.Service();
        }

        HandleInput();
    }

    private void HandleInput()
    {
    }
    private void ToggleChat()
    {
        // The first call focuses the field. Later calls clear any typed text, and only an already
        // empty field hides the chat.
        if (!IsActive)
        {
            ShowChat();
        }
        else
        {
            if (MessageInputField.text == string.Empty)
            {
                HideChat();
            }
            else
            {
                MessageInputField.text = string.Empty;
            }
        }
    }

    private void SetChatMessageInstance(ref GameObject ChatMessage)
    {
        // Child rects are collected before reparenting; each of them, the row itself included,
        // gets the panel's width and one row's height.
        RectTransform[] RectTransforms = ChatMessage.GetComponentsInChildren<RectTransform>();

        ChatMessage.transform.SetParent(TextPanel.transform);

        foreach (RectTransform RectTransform in RectTransforms)
        {
            RectTransform.sizeDelta = new Vector2(TextPanelWidth, ChatMessageInstanceHeight);
        }

        FadeMessage(ref ChatMessage);
    }

    private void FadeMessage(ref GameObject message)
    {
        Text text = message.GetComponentInChildren<Text>();
        // Alpha goes to 0 over 6 seconds with InQuart easing, so the text stays nearly opaque at
        // first and fades near the end. The row itself is kept until it overflows.
        text.DOFade(0, 6).SetEase(Ease.InQuart);
    }
    private void SendMessage(string channel, string message)
    {
        RamChatClient.PublishMessage(channel, message);
    }
    private void ShowMessages()
    {
        // Walks from newest to oldest, so the newest row sits at the bottom and RemoveAt(i) leaves
        // lower indexes valid. With a row height of 20 and three rows, the newest lands at 10, the
        // next at 30 and the oldest at 50.
        for (var i = ChatMessages.Count - 1; i >= 0; i--)
        {
            RectTransform TextRectTransform = ChatMessages[i].GetComponent<RectTransform>();

            float ChatMessageYPosition = (((ChatMessages.Count - i) - 1) * ChatMessageInstanceHeight) + (ChatMessageInstanceHeight / 2);

            if (i == ChatMessages.Count - 1)
            {
                // Only the newest row pops in, growing from 1% scale to full size over 0.3
                // seconds.
                TextRectTransform.localScale = (new Vector2(0.01f, 0.01f));
                TextRectTransform.DOScale(1f, 0.3f).SetEase(Ease.InOutBounce);
            }

            // A row whose top passes the panel height is removed: with a height of 60, the row at
            // 50 reaches 70 and goes. After that removal each older row gets the same position, so
            // it goes too.
            if (ChatMessageYPosition + ChatMessageInstanceHeight > TextPanelHeight)
            {
                // The list entry goes at once; the object is destroyed 0.1 seconds later.
                Destroy(ChatMessages[i], 0.1f);
                ChatMessages.RemoveAt(i);
            }
            else
            {
                TextRectTransform.anchoredPosition = new Vector2(0, ChatMessageYPosition);
            }
        }
    }

    private void JoinChannel(string channelName)
    {
        RamChatClient.Subscribe(new string[] { channelName });

        currentChannelName = channelName;
    }
    private void LeaveChannel(string channelName)
    {
        RamChatClient.Unsubscribe(new string[] { channelName });

        currentChannelName = string.Empty;
    }
    public void OnApplicationQuit()
    {
        // Offline is published before disconnecting so that friends see it; UpdateStatus sends
        // nothing once the client is disconnected.
        PF_FriendsData.CurrentStatus = FriendEntry.UserStatus.Offline;
        UpdateStatus();
        QuitChat();
    }

    public void SendInputMessage()
    {
        // Needs a connection, typed text and a channel; otherwise nothing is sent.
        if (IsConnected == true)
        {
            if (MessageInputField.text != string.Empty && currentChannelName != string.Empty)
            {
                SendMessage(currentChannelName, MessageInputField.text);
            }
        }

    }
    public void QuitChat()
    {
        // There is nothing to leave when JoinChat never ran.
        if (RamChatClient == null)
        {
            return;
        }

        LeaveChannel(currentChannelName);
        RamChatClient.Disconnect();

    }

    private void HideChat()
    {
        MessageInputField.DeactivateInputField();
        IsActive = false;
    }
    private void ShowChat()
    {
        MessageInputField.ActivateInputField();
        IsActive = true;
    }

    /// <summary>
    /// Fired from onEndEdit, which Unity raises on submit and on losing focus: the text is sent if
    /// possible, then cleared, and the field is deactivated.
    /// </summary>
    private void InputFieldEdited(InputField field)
    {
        SendInputMessage();
        MessageInputField.text = string.Empty;

        HideChat();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click on the field opens the chat only when the field is selected but not yet focused.
        if (eventData.selectedObject == MessageInputField.gameObject)
        {
            if (!MessageInputField.isFocused)
            {
                ShowChat();
            }
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

        // Scene names must match GameScenes members; any other name makes Enum.Parse throw
        // ArgumentException.
        SceneController.GameScenes CurrentScene = (SceneController.GameScenes)Enum.Parse(typeof(SceneController.GameScenes), scene.name);

        ManageChannels(CurrentScene);
    }

    private void EnableChatUI()
    {
        // The holder is looked up by name in the newly loaded scene each time the room chat is
        // shown.
        GameObject chatParent = GameObject.Find("RamChatHolder");
        transform.SetParent(chatParent.transform);
        MainPanel.SetActive(true);
    }
    private void DisableChatUI()
    {
        MainPanel.SetActive(false);
    }

    private void LeaveRoomChat()
    {
        // Moves the chat back under DialogCanvas and hides it once the room is left.
        GameObject popupCanvas = GameObject.Find("DialogCanvas");
        transform.SetParent(popupCanvas.transform);

        DisableChatUI();
    }


    private void ManageChannels(SceneController.GameScenes currentScene)
    {
        switch (currentScene)
        {
            case SceneController.GameScenes.WinterMap:
            case SceneController.GameScenes.BlockMap1:
            case SceneController.GameScenes.DesertMap:

                // The room name doubles as the channel name, so players in one room share a
                // channel.
                string currentRoomName = PhotonNetwork.room.Name;

                // Reloading a map in the same room skips this block, so no second leaveRoomEvent
                // listener is added and the channel is not subscribed again.
                if (currentRoomName != currentChannelName)
                {
                    LeaveChannel(currentChannelName);
                    JoinChannel(currentRoomName);
                    EnableChatUI();
                    GameplayController.Instance.leaveRoomEvent.AddListener(LeaveRoomChat);
                }
                break;

            // In the main menu the global channel waits for a connection, checked each frame by
            // WaitForDataSyncAndJoin; scenes not listed here keep the current channel.
            case SceneController.GameScenes.SmallMainMenu_quavitia:

                if (IsConnected == true)
                {
                    JoinGlobalChannel();
                    UpdateStatus();
                }
                else
                {
                    StartCoroutine(WaitForDataSyncAndJoin());
                }

                break;
        }
    }

    private IEnumerator WaitForDataSyncAndJoin()
    {

        // Ends only once OnConnected sets IsConnected; if the connection never succeeds, it keeps
        // waiting.
        while (IsConnected == false)
        {
            yield return null;
        }

        JoinGlobalChannel();
    }
    private void JoinGlobalChannel()
    {
        // The switch happens only when not already in Global, and the global channel shows no
        // panel.
        if (currentChannelName != ("Global"))
        {
            LeaveChannel(currentChannelName);
            JoinChannel("Global");
            DisableChatUI();
        }
    }

    public void SendPrivateMessage(string userName, string message)
    {
        RamChatClient.SendPrivateMessage(userName, message);
    }
    private void BindFriendsWithChat()
    {
        StartCoroutine(BindFriendsWithChatCR());
    }

    private void RequestFriendStatus(string friendName)
    {
        RamChatClient.SendPrivateMessage(friendName, "cmd@status");       
    }

    /// <summary>
    /// Each friend receiving the request replies through its OnPrivateMessage by republishing its
    /// status, which arrives here as OnStatusUpdate.
    /// </summary>
    public void RequestData()
    {
        foreach(FriendInfo friend in PF_FriendsData.FriendList)
        {
            RequestFriendStatus(friend.TitleDisplayName);
        }
       
    }

    private IEnumerator BindFriendsWithChatCR()
    {
        while (!IsConnected)
        {
            yield return null;
        }

        // Each load lists the friends afresh, without the names of an earlier load.
        friends.Clear();
        foreach (FriendInfo friend in PF_FriendsData.FriendList)
        {
            friends.Add(friend.TitleDisplayName);
        }
        // Registering the friends lets the server send status updates for them; then our own
        // status is published and theirs requested.
        RamChatClient.AddFriends(friends.ToArray());
        UpdateStatus();
        RequestData();
    }
  

    private void UpdateStatus()
    {
        if (IsConnected == true)
        {
            FriendEntry.UserStatus status = PF_FriendsData.CurrentStatus;

            string message = null;

            // A lobby status while in a Photon room carries the room name as its message; any
            // other case sends a null message.
            if (status == FriendEntry.UserStatus.InLobby)
            {
                if (PhotonNetwork.inRoom)
                {
                    message = PhotonNetwork.room.Name;
                }
            }
            RamChatClient.SetOnlineStatus((int)PF_FriendsData.CurrentStatus, message);
        }

    }
}
