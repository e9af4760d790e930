// Stand-in for the PlayFab SDK's client models (PlayFab.ClientModels): the requests, results and records the game sends and reads.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool? CreateAccount; }
    public class LoginWithGoogleAccountRequest { public string ServerAuthCode; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public class LinkFacebookAccountResult { }
    public class UnlinkFacebookAccountRequest { }
    public class UnlinkFacebookAccountResult { }
    public class LinkGoogleAccountRequest { public string ServerAuthCode; public bool? ForceLink; }
    public class LinkGoogleAccountResult { }
    public class UnlinkGoogleAccountRequest { }
    public class UnlinkGoogleAccountResult { }

    public class GetAccountInfoRequest { }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo; public UserFacebookInfo FacebookInfo; public UserGoogleInfo GoogleInfo; }
    public class UserTitleInfo { public string DisplayName; }
    public class UserFacebookInfo { public string FacebookId; }
    public class UserGoogleInfo { public string GoogleId; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    /// <summary>
    /// Has no Keys or PlayFabId, unlike the SDK's GetUserDataRequest, so in this stub a read always
    /// returns every key of the caller's own data.
    /// </summary>
    public class GetUserDataRequest { }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class GetPlayerStatisticsRequest { }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
    public class StatisticValue { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class StatisticUpdate { public string StatisticName; public int Value; }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string DisplayName; public string PlayFabId; public int Position; public int StatValue; }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }
    public class ItemInstance { public string ItemId; public string ItemInstanceId; public string ItemClass; }
    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { public string VirtualCurrency; public int Balance; }

    public class GetCatalogItemsRequest { }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public class CatalogItem
    {
        public string ItemId; public string ItemClass;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemContainerInfo Container;
        public CatalogItemBundleInfo Bundle;
    }
    public class CatalogItemContainerInfo { public List<string> ItemContents; }
    public class CatalogItemBundleInfo { public Dictionary<string, uint> BundledVirtualCurrencies; }
    public class PurchaseItemRequest { public string ItemId; public string VirtualCurrency; public int Price; }
    public class PurchaseItemResult { public List<ItemInstance> Items; }

    public class GetTitleDataRequest { }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetFriendsListRequest { }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public List<string> Tags; }
    public class AddFriendRequest { public string FriendTitleDisplayName; }
    public class AddFriendResult { public bool Created; }

    public class GetPhotonAuthenticationTokenRequest { public string PhotonApplicationId; }
    public class GetPhotonAuthenticationTokenResult { public string PhotonCustomAuthenticationToken; }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
    /// <summary>
    /// Has no Error or Logs, unlike the SDK's result, whose success callback also receives a script
    /// that failed, with Error set; in this stub a failing script reaches the error callback
    /// instead.
    /// </summary>
    public class ExecuteCloudScriptResult { public string FunctionName; public object FunctionResult; }
}
