// Stand-in for the game's PlayFab cloud script (the title's server functions), each running the plainest rule its callers read:
// - "unlockChest": opens one chest the player owns (an inventory item whose catalog entry is a container) and removes it; grants
//   every gold bundle among the chest's contents (its gold goes to the balance) and the first colour among them that the player
//   doesn't own yet (kept in the inventory); returns the granted items as a JSON array of ItemInstance. No chest: an error.
// - "calculateMatchRewards" {position, humans}: position is the player's 0-based place among the match's humans; the player earns
//   (humans - position) shares, a share being 50 experience and 10 gold ("GO"); experience fills levels by the title's level
//   table ("Levels": experience needed at level 1, 2, ...; the last entry for every level beyond); read-only data gets
//   ExperienceGainedLastMatch, LastMatchPosition and, as they stood before this gain (the bar adds it on top), PlayerLevel,
//   CurrentLevelExperience and ExperienceNeededToLevelUp.
// - "purchaseCustomizableObject" {field, index}: charges the title data price field[index] in gold ("horns", "faces",
//   "materials") and adds index to the read-only owned list (ownedHorns, ownedFaces, ownedMaterialSets); too little gold:
//   InsufficientFunds; an item already owned: an error.
// - "grantAchievement" {name}: adds the name once to the read-only list "ownedAchievements".
// - Room event 10 forwarded by Photon's webhook (a match has ended): the sender's "RankPoints" statistic changes by
//   10 × (1 − LastMatchPosition): first +10, second 0, third −10 ...; never below 0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using static PlayFab.PlayFabErrorCode;

namespace PlayFab
{
    static class CloudScript
    {
        const int ShareExperience = 50, ShareGold = 10, RankStep = 10;
        static readonly Dictionary<string, string> ownedLists = new Dictionary<string, string> { { "horns", "ownedHorns" }, { "faces", "ownedFaces" }, { "materials", "ownedMaterialSets" } };

        internal static object Run(PlayFabTitle.Account a, string function, JsonElement args)
        {
            switch (function)
            {
                case "unlockChest": return UnlockChest(a);
                case "calculateMatchRewards": return CalculateMatchRewards(a, Arg(args, "position"), Arg(args, "humans"));
                case "purchaseCustomizableObject": return PurchaseCustomizableObject(a, ArgText(args, "field"), Arg(args, "index"));
                case "grantAchievement": return GrantAchievement(a, ArgText(args, "name"));
                default: throw PlayFabTitle.Fail(CloudScriptNotFound, "No cloud script function " + function);
            }
        }

        static JsonElement Get(JsonElement args, string name)
            => args.ValueKind == JsonValueKind.Object && args.TryGetProperty(name, out JsonElement v) ? v : throw PlayFabTitle.Fail(InvalidParams, "Missing argument " + name);
        static int Arg(JsonElement args, string name) => Get(args, name).GetInt32();
        static string ArgText(JsonElement args, string name) => Get(args, name).GetString();

        static List<ItemInstance> UnlockChest(PlayFabTitle.Account a)
        {
            ItemInstance chest = a.Inventory.Find(i => PlayFabTitle.CatalogItemOf(i.ItemId).Container != null)
                ?? throw PlayFabTitle.Fail(CloudScriptExecutionError, "The player owns no chest");
            a.Inventory.Remove(chest);
            var granted = new List<ItemInstance>();
            bool colourGiven = false;
            foreach (CatalogItem item in PlayFabTitle.CatalogItemOf(chest.ItemId).Container.ItemContents.Select(PlayFabTitle.CatalogItemOf))
            {
                bool bundle = item.Bundle != null;
                if (!bundle && (colourGiven || a.Inventory.Exists(i => i.ItemId == item.ItemId))) continue;
                colourGiven |= !bundle;
                granted.Add(PlayFabTitle.Grant(a, item));
            }
            return granted;
        }

        static Dictionary<string, int> CalculateMatchRewards(PlayFabTitle.Account a, int position, int humans)
        {
            humans = Math.Max(1, humans);
            position = Math.Clamp(position, 0, humans - 1);
            int shares = humans - position;
            PlayFabTitle.AddCurrency(a, "GO", shares * ShareGold);
            int level = Read(a, "PlayerLevel", 1), experience = Read(a, "CurrentLevelExperience", 0) + Read(a, "ExperienceGainedLastMatch", 0);
            while (experience >= Needed(level)) experience -= Needed(level++);
            WriteLevel(a, level, experience, shares * ShareExperience);
            a.ReadOnlyData["LastMatchPosition"] = position.ToString();
            return new Dictionary<string, int> { { "Experience", shares * ShareExperience }, { "Gold", shares * ShareGold } };
        }

        static int Read(PlayFabTitle.Account a, string key, int fallback) => a.ReadOnlyData.TryGetValue(key, out string v) ? int.Parse(v) : fallback;
        static int Needed(int level) { List<int> table = PlayFabTitle.Title.Levels; return table[Math.Min(level, table.Count) - 1]; }

        internal static void WriteLevel(PlayFabTitle.Account a, int level, int experience, int gained)
        {
            a.ReadOnlyData["PlayerLevel"] = level.ToString();
            a.ReadOnlyData["CurrentLevelExperience"] = experience.ToString();
            a.ReadOnlyData["ExperienceNeededToLevelUp"] = Needed(level).ToString();
            a.ReadOnlyData["ExperienceGainedLastMatch"] = gained.ToString();
        }

        static List<T> ReadList<T>(PlayFabTitle.Account a, string key) => a.ReadOnlyData.TryGetValue(key, out string v) ? JsonWrapper.DeserializeObject<List<T>>(v) : new List<T>();

        static object PurchaseCustomizableObject(PlayFabTitle.Account a, string field, int index)
        {
            if (field == null || !ownedLists.TryGetValue(field, out string key) || !PlayFabTitle.Title.TitleData.TryGetValue(field, out JsonElement prices)
                || index < 0 || index >= prices.GetArrayLength())
                throw PlayFabTitle.Fail(InvalidParams, "No item " + index + " in " + field);
            List<int> owned = ReadList<int>(a, key);
            if (owned.Contains(index)) throw PlayFabTitle.Fail(CloudScriptExecutionError, field + " " + index + " is owned already");
            PlayFabTitle.Charge(a, "GO", prices[index].GetInt32());
            owned.Add(index);
            a.ReadOnlyData[key] = JsonWrapper.SerializeObject(owned);
            return null;
        }

        static object GrantAchievement(PlayFabTitle.Account a, string name)
        {
            List<string> owned = ReadList<string>(a, "ownedAchievements");
            if (!owned.Contains(name)) owned.Add(name);
            a.ReadOnlyData["ownedAchievements"] = JsonWrapper.SerializeObject(owned);
            return null;
        }

        internal static void OnRoomEvent(PlayFabTitle.Account a, byte code)
        {
            if (code != 10 || !a.ReadOnlyData.ContainsKey("LastMatchPosition")) return;
            int points = a.Statistics.TryGetValue("RankPoints", out int p) ? p : 0;
            a.Statistics["RankPoints"] = Math.Max(0, points + RankStep * (1 - Read(a, "LastMatchPosition", 0)));
        }
    }
}
