/// <summary>
/// The PlayFab request a PF_Bridge callback answers.
/// </summary>
public enum PlayFabAPIMethods
{
    GetTitleData_General,
    GetCatalogItems,
    GetAccountInfo,
    UpdateDisplayName,
    LinkFacebookId,
    UnlinkFacebookId,
    LinkGoogleId,
    UnlinkGoogleId,
    /// <summary>
    /// Also names the read-only data request, whose success has the details "readonly".
    /// </summary>
    GetUserData,
    UpdateUserData,
    GetUserStatistics,
    UpdateUserStatistics,
    GetUserInventory,
    AddUserVirtualCurrency,
    PurchaseItem,
    /// <summary>
    /// Raised by CalculateMatchRewards, which runs through cloud script and returns nothing local.
    /// </summary>
    GetMatchRewards,
    GrantAchievement,
    GetLeaderboardAroundCharacter,
    GetLeaderboard,
    GetFriendList
}
