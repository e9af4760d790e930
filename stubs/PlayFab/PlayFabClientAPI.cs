// Stand-in for the PlayFab SDK's PlayFabClientAPI: each call reaches the in-process title (PlayFabTitle) on a later frame,
// as a copy through JSON like a request on the wire, and its answer comes back to the callback the same way, a tenth of a
// second later (as a round trip takes), or as many seconds as the environment variable PLAYFAB_LATENCY says.
using System;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// Counted in frames at an assumed 60 per second, so the default 0.1 becomes 6 frames; the
        /// environment variable is read again on every call, whereas the SDK's delay is however
        /// long the network takes.
        /// </summary>
        static int LatencyFrames => (int)(60 * float.Parse(Environment.GetEnvironmentVariable("PLAYFAB_LATENCY") ?? "0.1", System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// True after any successful login until PlayFabTitle.Reset, whichever account it was; the
        /// stub keeps no session ticket, while the SDK's answer rests on the client's own stored
        /// ticket.
        /// </summary>
        public static bool IsClientLoggedIn() => PlayFabTitle.session != null;

        static void Call<TRequest, TResult>(TRequest request, Func<TRequest, TResult> handle, Action<TResult> onSuccess, Action<PlayFabError> onError)
        {
            string sent = JsonWrapper.SerializeObject(request);
            Engine.Post(() =>
            {
                string answer;
                try
                {
                    if (PlayFabTitle.Unreachable) throw new PlayFabException(PlayFabErrorCode.ServiceUnavailable, "Cannot reach the PlayFab title.");
                    answer = JsonWrapper.SerializeObject(handle(JsonWrapper.DeserializeObject<TRequest>(sent)));
                }
                catch (PlayFabException e)
                {
                    onError?.Invoke(new PlayFabError { Error = e.Code, ErrorMessage = e.Message });
                    return;
                }
                onSuccess?.Invoke(JsonWrapper.DeserializeObject<TResult>(answer));
            }, LatencyFrames);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.LoginWithCustomID, resultCallback, errorCallback);
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.LoginWithFacebook, resultCallback, errorCallback);
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.LoginWithGoogleAccount, resultCallback, errorCallback);
        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.LinkFacebookAccount, resultCallback, errorCallback);
        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.UnlinkFacebookAccount, resultCallback, errorCallback);
        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.LinkGoogleAccount, resultCallback, errorCallback);
        public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.UnlinkGoogleAccount, resultCallback, errorCallback);
        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetAccountInfo, resultCallback, errorCallback);
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.UpdateUserTitleDisplayName, resultCallback, errorCallback);
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, r => PlayFabTitle.GetUserData(r, false), resultCallback, errorCallback);
        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, r => PlayFabTitle.GetUserData(r, true), resultCallback, errorCallback);
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.UpdateUserData, resultCallback, errorCallback);
        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetPlayerStatistics, resultCallback, errorCallback);
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.UpdatePlayerStatistics, resultCallback, errorCallback);
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetLeaderboard, resultCallback, errorCallback);
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetLeaderboardAroundPlayer, resultCallback, errorCallback);
        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetUserInventory, resultCallback, errorCallback);
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.AddUserVirtualCurrency, resultCallback, errorCallback);
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetCatalogItems, resultCallback, errorCallback);
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.PurchaseItem, resultCallback, errorCallback);
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetTitleData, resultCallback, errorCallback);
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetFriendsList, resultCallback, errorCallback);
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.AddFriend, resultCallback, errorCallback);
        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.GetPhotonAuthenticationToken, resultCallback, errorCallback);
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
            => Call(request, PlayFabTitle.ExecuteCloudScript, resultCallback, errorCallback);
    }
}
