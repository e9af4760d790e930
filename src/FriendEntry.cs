/// <summary>
/// A friend's presence. The status travels as a Photon Chat status int, so each value is Photon's code of that meaning:
/// Offline 0, Online 2 (in the main menu), looking for a group 5 (in a lobby), Playing 6; Invisible (1) would hide the player.
/// </summary>
public class FriendEntry
{
    public enum UserStatus { Offline = 0, InMainMenu = 2, InLobby = 5, Playing = 6 }
}
