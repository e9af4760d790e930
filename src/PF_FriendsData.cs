using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Events;

/// <summary>
/// The player's friends from PlayFab and the player's own presence, which chat publishes whenever it changes.
/// </summary>
public static class PF_FriendsData
{
    public static UnityEvent onCurrentStatusChange = new UnityEvent();
    public static List<FriendInfo> FriendList = new List<FriendInfo>();

    static FriendEntry.UserStatus currentStatus = FriendEntry.UserStatus.Offline;
    public static FriendEntry.UserStatus CurrentStatus
    {
        get { return currentStatus; }
        set
        {
            currentStatus = value;
            onCurrentStatusChange.Invoke();
        }
    }

    public static void GetFriendsList()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetFriendList);
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), result =>
        {
            FriendList = result.Friends;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetFriendList);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetFriendList));
    }

    /// <summary>Keeps the friend's last known status as its only tag, for a friends list to show.</summary>
    public static void SetFriendTagStatus(ref FriendInfo friend, string status)
    {
        friend.Tags = new List<string> { status };
    }
}
