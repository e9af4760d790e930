using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The title's own data from PlayFab: title data (colours, prices of the customisable parts), the catalog and the
/// leaderboard pages, plus the private room to join next.
/// </summary>
public static class PF_GameData
{
    public class ServerColor
    {
        public string name;
        public string hex;
    }

    public const int LeaderboardPageSize = 10;

    public static Dictionary<string, string> titleData = new Dictionary<string, string>();
    public static List<ServerColor> serverColors = new List<ServerColor>();
    public static List<CatalogItem> catalogItems = new List<CatalogItem>();
    public static string roomToJoin = string.Empty;

    public static void GetTitleData()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetTitleData_General);
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
        {
            titleData = result.Data;
            serverColors = JsonWrapper.DeserializeObject<List<ServerColor>>(titleData["colors"]);
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetTitleData_General);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetTitleData_General));
    }

    /// <summary>The gold price of a customisable part: titleDataFieldName is "horns", "faces" or "materials".</summary>
    public static int GetPriceOfItem(string titleDataFieldName, int itemIndex)
    {
        return JsonWrapper.DeserializeObject<int[]>(titleData[titleDataFieldName])[itemIndex];
    }

    public static void GetCatalogItems()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetCatalogItems);
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), result =>
        {
            catalogItems = result.Catalog;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetCatalogItems);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetCatalogItems));
    }

    /// <summary>The gold price of a catalog item (e.g. a colour), or -1 when it is not sold.</summary>
    public static int GetCatalogPrice(string itemId)
    {
        CatalogItem item = catalogItems.Find(i => i.ItemId == itemId);
        uint price;
        return item != null && item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue("GO", out price) ? (int)price : -1;
    }

    /// <summary>A page of the leaderboard around the player, with the player's 0-based position in it.</summary>
    public static void GetLeaderboardAroundUser(string statisticName, UnityAction<List<PlayerLeaderboardEntry>, int> onLoaded)
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetLeaderboard);
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = statisticName, MaxResultsCount = LeaderboardPageSize }, result =>
        {
            PlayerLeaderboardEntry own = result.Leaderboard.Find(e => e.PlayFabId == PF_PlayerData.playFabID);
            onLoaded(result.Leaderboard, own != null ? own.Position : 0);
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetLeaderboard);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetLeaderboard));
    }

    /// <summary>The page just below (or above) the row of 1-based rank edgeRank.</summary>
    public static void GetLeaderboardPage(string statisticName, bool below, int edgeRank, UnityAction<List<PlayerLeaderboardEntry>> onLoaded)
    {
        int start = below ? edgeRank : Mathf.Max(0, edgeRank - 1 - LeaderboardPageSize);
        int count = below ? LeaderboardPageSize : edgeRank - 1 - start;
        PF_Bridge.Watch(PlayFabAPIMethods.GetLeaderboard);
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, StartPosition = start, MaxResultsCount = count }, result =>
        {
            onLoaded(result.Leaderboard);
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetLeaderboard);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetLeaderboard));
    }
}
