/*
 * Keeps the signed-in player's PlayFab data in static fields for the rest of the game to read.
 * Each public request method calls PF_Bridge.Watch with its PlayFabAPIMethods value, then the
 * PlayFab client call. On success it writes the result into the fields and raises PF_Bridge
 * success with the same value. Failures go through PF_Bridge.Error. GetAccountInfo must succeed
 * first, because the leaderboard lookup finds the player's row by playFabID. Purchases and
 * achievement grants change gold and the owned lists locally, so they stay current without a new
 * fetch.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine.Events;

/// <summary>
/// The signed-in player's data from PlayFab: account and name, statistics, gold and inventory, the saved look, the owned
/// parts and achievements, level and leaderboard position. Each request stores what it fetched, then raises PF_Bridge.
/// </summary>
public static class PF_PlayerData
{
    /// <summary>
    /// Filled in two steps: GetUserReadOnlyData sets level and experience, and
    /// GetUserLeaderboardPosition sets the two positions.
    /// </summary>
    public class DisplayData
    {
        public int PlayerLevel;
        public int CurrentLevelExperience;
        public int ExperienceNeededToLevelUp;
        public int ExperienceGainedLastMatch;
        public int PreviousLeaderboardPosition;
        public int CurrentLeaderboardPosition;
    }

    /// <summary>Characters of the display name after the player's own name, taken from the end of the PlayFab id.</summary>
    public const int playerNameTrailerSize = 4;
    /// <summary>
    /// GetOwnedChestCount counts an inventory item as a chest when its ItemClass equals this value.
    /// </summary>
    public const string ChestItemClass = "Chest";

    /// <summary>
    /// Null until GetAccountInfo succeeds, and until then no leaderboard entry matches it.
    /// </summary>
    public static string playFabID;
    /// <summary>The display name: the player's name and its trailer; null while the account has none.</summary>
    public static string FullPlayerName;
    /// <summary>
    /// Derived from FullPlayerName on every read, so it follows any later change to that field.
    /// </summary>
    public static string PlayerName { get { return Utils.GetPlayerName(FullPlayerName); } }
    public static string NameTrailer { get { return Utils.GetPlayerNameTrailer(FullPlayerName); } }
    public static bool linkedWithFacebook;
    public static bool linkedWithGoogle;

    /// <summary>
    /// Starts with "GO" at 0 so gold reads work before the first inventory fetch. GetUserInventory
    /// then replaces the whole dictionary with the server's.
    /// </summary>
    public static Dictionary<string, int> virtualCurrency = new Dictionary<string, int> { { "GO", 0 } };
    public static List<ItemInstance> inventory = new List<ItemInstance>();
    /// <summary>
    /// Starts with these three keys at 0. GetUserStatistics overwrites only the statistics the
    /// server returns.
    /// </summary>
    public static Dictionary<string, int> playerStatistics = new Dictionary<string, int> { { "Kills", 0 }, { "Deaths", 0 }, { "RankPoints", 0 } };
    public static DisplayData playerDisplayData = new DisplayData();
    public static string[] ownedAchievements = new string[0];
    /// <summary>
    /// Indices of owned parts, the same indices that GetPriceOfItem uses for the matching title
    /// data field.
    /// </summary>
    public static List<int> ownedHorns = new List<int>();
    public static List<int> ownedFaces = new List<int>();
    public static List<int> ownedMaterialSets = new List<int>();
    /// <summary>
    /// Stays at 0 until GetUserData finds a saved value.
    /// </summary>
    public static int currentHornsID;
    public static int currentFaceID;
    public static int currentPaletteID;

    public static void GetAccountInfo()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetAccountInfo);
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), result =>
        {
            UserAccountInfo info = result.AccountInfo;
            playFabID = info.PlayFabId;
            // An account with no TitleInfo gets a null name.
            FullPlayerName = info.TitleInfo != null ? info.TitleInfo.DisplayName : null;
            linkedWithFacebook = info.FacebookInfo != null;
            linkedWithGoogle = info.GoogleInfo != null;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetAccountInfo);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetAccountInfo));
    }

    public static void GetUserStatistics()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetUserStatistics);
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), result =>
        {
            foreach (StatisticValue statistic in result.Statistics) playerStatistics[statistic.StatisticName] = statistic.Value;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetUserStatistics);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetUserStatistics));
    }

    /// <summary>Sends the last match's values; the title adds them to the totals.</summary>
    public static void UpdateUserStatistics(Dictionary<string, int> statistics)
    {
        // Turns each dictionary entry into one StatisticUpdate with the same name and value.
        var request = new UpdatePlayerStatisticsRequest { Statistics = statistics.Select(s => new StatisticUpdate { StatisticName = s.Key, Value = s.Value }).ToList() };
        PF_Bridge.Watch(PlayFabAPIMethods.UpdateUserStatistics);
        PlayFabClientAPI.UpdatePlayerStatistics(request, result => PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.UpdateUserStatistics),
            PF_Bridge.Error(PlayFabAPIMethods.UpdateUserStatistics));
    }

    /// <summary>Reads gold and items; withUserData also reads the saved look (user data) before reporting.</summary>
    public static void GetUserInventory(bool withUserData)
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetUserInventory);
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            inventory = result.Inventory;
            virtualCurrency = result.VirtualCurrency;
            // Success is raised only after the nested user data read returns, so listeners see the
            // inventory and the look together. If that read fails, the error is reported as
            // GetUserData, and success for GetUserInventory is never raised.
            if (withUserData) GetUserData(() => PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetUserInventory));
            else PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetUserInventory);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetUserInventory));
    }

    /// <summary>
    /// Not watched on its own; it runs only inside GetUserInventory.
    /// </summary>
    static void GetUserData(UnityAction onLoaded)
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result =>
        {
            // The current value is the fallback, so a key the server lacks leaves the look as it
            // was.
            currentHornsID = ReadInt(result.Data, "currentHornsId", currentHornsID);
            currentFaceID = ReadInt(result.Data, "currentFaceId", currentFaceID);
            currentPaletteID = ReadInt(result.Data, "currentMaterialSetId", currentPaletteID);
            onLoaded();
        }, PF_Bridge.Error(PlayFabAPIMethods.GetUserData));
    }

    /// <summary>
    /// A present key is parsed from its string, so "3" gives 3. A missing key gives the fallback.
    /// </summary>
    static int ReadInt(Dictionary<string, UserDataRecord> data, string key, int fallback)
    {
        UserDataRecord record;
        return data.TryGetValue(key, out record) ? int.Parse(record.Value) : fallback;
    }

    /// <summary>
    /// The record holds a JSON array, so "[0,2]" gives the list {0, 2}. A missing key gives a new
    /// empty list.
    /// </summary>
    static List<T> ReadList<T>(Dictionary<string, UserDataRecord> data, string key)
    {
        UserDataRecord record;
        return data.TryGetValue(key, out record) ? JsonWrapper.DeserializeObject<List<T>>(record.Value) : new List<T>();
    }

    public static int GetOwnedChestCount()
    {
        return inventory.Count(i => i.ItemClass == ChestItemClass);
    }

    /// <summary>
    /// Treats the colour name as a catalog item id, and counts the colour as owned when any
    /// inventory item has that id.
    /// </summary>
    public static bool isColorOwnedByPlayer(string colorName)
    {
        return inventory.Exists(i => i.ItemId == colorName);
    }

    /// <summary>Level, experience, owned parts and achievements; reported as GetUserData with details "readonly".</summary>
    public static void GetUserReadOnlyData()
    {
        PF_Bridge.Watch(PlayFabAPIMethods.GetUserData);
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest(), result =>
        {
            // Defaults for missing keys: level 1, experience needed 1, the rest 0.
            playerDisplayData.PlayerLevel = ReadInt(result.Data, "PlayerLevel", 1);
            playerDisplayData.CurrentLevelExperience = ReadInt(result.Data, "CurrentLevelExperience", 0);
            playerDisplayData.ExperienceNeededToLevelUp = ReadInt(result.Data, "ExperienceNeededToLevelUp", 1);
            playerDisplayData.ExperienceGainedLastMatch = ReadInt(result.Data, "ExperienceGainedLastMatch", 0);
            // Replaces each whole list with the server's, dropping any parts that were added only
            // locally.
            ownedHorns = ReadList<int>(result.Data, "ownedHorns");
            ownedFaces = ReadList<int>(result.Data, "ownedFaces");
            ownedMaterialSets = ReadList<int>(result.Data, "ownedMaterialSets");
            ownedAchievements = ReadList<string>(result.Data, "ownedAchievements").ToArray();
            // The details "readonly" let listeners tell this success apart from other GetUserData
            // callbacks.
            PF_Bridge.RaiseCallbackSuccess("readonly", PlayFabAPIMethods.GetUserData);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetUserData));
    }

    /// <summary>The player's 0-based leaderboard position becomes the current one, the old current one the previous.</summary>
    public static void GetUserLeaderboardPosition(string statisticName, int maxResults)
    {
        var request = new GetLeaderboardAroundPlayerRequest { StatisticName = statisticName, MaxResultsCount = maxResults };
        PF_Bridge.Watch(PlayFabAPIMethods.GetLeaderboardAroundCharacter);
        PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
        {
            PlayerLeaderboardEntry own = result.Leaderboard.Find(e => e.PlayFabId == playFabID);
            // When the player's row is not in the page, both positions stay as they were, and
            // success is still raised.
            if (own != null)
            {
                // With current 5 and a new position of 3, previous becomes 5 and current becomes
                // 3. A second call with no change makes both 3.
                playerDisplayData.PreviousLeaderboardPosition = playerDisplayData.CurrentLeaderboardPosition;
                playerDisplayData.CurrentLeaderboardPosition = own.Position;
            }
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.GetLeaderboardAroundCharacter);
        }, PF_Bridge.Error(PlayFabAPIMethods.GetLeaderboardAroundCharacter));
    }

    public static void SetUserData(Dictionary<string, string> data)
    {
        PF_Bridge.Watch(PlayFabAPIMethods.UpdateUserData);
        // No local field is updated, so currentHornsID and the other current ids change only on
        // the next GetUserData.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, result => PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.UpdateUserData),
            PF_Bridge.Error(PlayFabAPIMethods.UpdateUserData));
    }

    public static void AddCurrency(string currencyCode, int amount)
    {
        PF_Bridge.Watch(PlayFabAPIMethods.AddUserVirtualCurrency);
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = currencyCode, Amount = amount }, result =>
        {
            // Takes the balance the server reports instead of adding the amount locally.
            virtualCurrency[currencyCode] = result.Balance;
            PF_Bridge.RaiseCallbackSuccess("", PlayFabAPIMethods.AddUserVirtualCurrency);
        }, PF_Bridge.Error(PlayFabAPIMethods.AddUserVirtualCurrency));
    }

    /// <summary>Buys part itemIndex of "horns", "faces" or "materials" at its title data price.</summary>
    public static void PurchaseCustomizableObject(string titleDataFieldName, int itemIndex)
    {
        // The price is read from title data before the request, and this throws before anything is
        // sent if the field or index is missing.
        int price = PF_GameData.GetPriceOfItem(titleDataFieldName, itemIndex);
        RunCloudScript("purchaseCustomizableObject", new { field = titleDataFieldName, index = itemIndex }, PlayFabAPIMethods.PurchaseItem, result =>
        {
            // Subtracts the price fetched before the call. Then "horns" adds the index to
            // ownedHorns, "faces" to ownedFaces, and any other field to ownedMaterialSets.
            virtualCurrency["GO"] -= price;
            (titleDataFieldName == "horns" ? ownedHorns : titleDataFieldName == "faces" ? ownedFaces : ownedMaterialSets).Add(itemIndex);
        });
    }

    /// <summary>Buys a catalog item (e.g. a colour) at its catalog price in gold.</summary>
    public static void PurchaseItem(string itemId)
    {
        // The price comes from GetCatalogPrice, so the catalog must be loaded first.
        var request = new PurchaseItemRequest { ItemId = itemId, VirtualCurrency = "GO", Price = PF_GameData.GetCatalogPrice(itemId) };
        PF_Bridge.Watch(PlayFabAPIMethods.PurchaseItem);
        PlayFabClientAPI.PurchaseItem(request, result =>
        {
            // The closure subtracts the price the request was sent with, then appends the granted
            // items to the inventory.
            virtualCurrency["GO"] -= request.Price;
            inventory.AddRange(result.Items);
            PF_Bridge.RaiseCallbackSuccess(itemId, PlayFabAPIMethods.PurchaseItem);
        }, PF_Bridge.Error(PlayFabAPIMethods.PurchaseItem));
    }

    /// <summary>Gold and experience for the match just played; position is 0-based among the match's humans.</summary>
    public static void CalculateMatchRewards(int localPlayerPosition, int humanPlayers)
    {
        // The null callback stores nothing locally, so the rewards show up only through later
        // fetches.
        RunCloudScript("calculateMatchRewards", new { position = localPlayerPosition, humans = humanPlayers }, PlayFabAPIMethods.GetMatchRewards, null);
    }

    public static void GrantAchievement(string achievementName)
    {
        RunCloudScript("grantAchievement", new { name = achievementName }, PlayFabAPIMethods.GrantAchievement, result =>
        {
            // Rebuilds the array with one more element, and only when the name is new, so repeated
            // grants never add duplicates.
            if (!ownedAchievements.Contains(achievementName)) ownedAchievements = ownedAchievements.Concat(new[] { achievementName }).ToArray();
        });
    }

    /// <summary>
    /// The shared path for the cloud script calls: the result handler updates local fields first,
    /// then success is raised, so listeners read the new values.
    /// </summary>
    static void RunCloudScript(string functionName, object parameter, PlayFabAPIMethods method, System.Action<ExecuteCloudScriptResult> onResult)
    {
        var request = new ExecuteCloudScriptRequest { FunctionName = functionName, FunctionParameter = parameter, GeneratePlayStreamEvent = true };
        PF_Bridge.Watch(method);
        PlayFabClientAPI.ExecuteCloudScript(request, result =>
        {
            if (onResult != null) onResult(result);
            PF_Bridge.RaiseCallbackSuccess("", method);
        }, PF_Bridge.Error(method));
    }
}
