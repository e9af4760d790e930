// Stand-in for the game's PlayFab title on PlayFab's servers, inside this process (a stand-in hook, not an SDK type):
// accounts, display names, user and read-only data, statistics and leaderboards, currency, inventory, catalog, title data,
// friends, account links and Photon tokens. The title's data is read from title.json beside the stand-in assembly; its other
// players ("Players": id, display name, statistics) are made as accounts when the title starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using static PlayFab.PlayFabErrorCode;

namespace PlayFab
{
    public static class PlayFabTitle
    {
        /// <summary>The title's data: catalog, title data, starting currency, items and read-only data, statistics, level table, other players.</summary>
        public static string TitleFile = Path.Combine(Path.GetDirectoryName(typeof(PlayFabTitle).Assembly.Location) ?? AppContext.BaseDirectory, "PlayFab", "title.json");
        /// <summary>While true every call fails as if PlayFab could not be reached.</summary>
        public static bool Unreachable;

        internal class Account
        {
            public string PlayFabId, CustomId, FacebookId, GoogleId, DisplayName, PhotonToken;
            public Dictionary<string, string> Data = new Dictionary<string, string>(), ReadOnlyData = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>(), Currency = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public List<string> Friends = new List<string>();
        }

        internal class Config
        {
            public Dictionary<string, int> StartingCurrency;
            public List<string> StartingItems;
            public Dictionary<string, JsonElement> StartingReadOnlyData;
            public Dictionary<string, string> Statistics;
            public List<int> Levels;
            public Dictionary<string, JsonElement> TitleData;
            public List<CatalogItem> Catalog;
            public List<Account> Players;
        }

        static Config config;
        internal static Config Title => config ?? StartTitle();
        static readonly List<Account> accounts = new List<Account>();
        internal static Account session;
        static int itemCount;

        static PlayFabTitle()
        {
            Engine.Resetting += Reset;
            PhotonNetwork.CustomAuthenticationValidator = CheckPhotonToken;
            PhotonNetwork.WebhookForwarded += (code, content, userId) => RoomEvent(userId, code);
        }

        /// <summary>Forgets every account, the session and the loaded title data.</summary>
        public static void Reset()
        {
            accounts.Clear(); session = null; config = null; itemCount = 0; Unreachable = false;
        }

        internal static PlayFabException Fail(PlayFabErrorCode code, string message) => new PlayFabException(code, message);
        static Account Me => session ?? throw Fail(NotAuthenticated, "Must be logged in to call this method");
        static Account Find(string playFabId) => accounts.Find(a => a.PlayFabId == playFabId) ?? throw Fail(AccountNotFound, "User not found");
        internal static string Text(JsonElement e) => e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        internal static CatalogItem CatalogItemOf(string itemId) => Title.Catalog.Find(i => i.ItemId == itemId) ?? throw Fail(ItemNotFound, "No catalog item " + itemId);

        // ---------- accounts ----------
        static LoginResult Login(Predicate<Account> match, bool? create, Action<Account> link)
        {
            Account a = accounts.Find(match);
            bool created = a == null;
            if (created)
            {
                if (create != true) throw Fail(AccountNotFound, "User not found");
                a = NewAccount();
                link(a);
            }
            // One session serves the whole process: a later login moves every following call to
            // that account, and a failed login keeps the one before, whereas the SDK keeps each
            // client's own session ticket.
            session = a;
            return new LoginResult { PlayFabId = a.PlayFabId, NewlyCreated = created };
        }

        static Config StartTitle()
        {
            config = JsonWrapper.DeserializeObject<Config>(File.ReadAllText(TitleFile));
            foreach (Account p in config.Players)
            {
                Account a = NewAccount();
                a.PlayFabId = p.PlayFabId; a.DisplayName = p.DisplayName;
                foreach (var s in p.Statistics) a.Statistics[s.Key] = s.Value;
            }
            return config;
        }

        static Account NewAccount()
        {
            // Ids come from the count of accounts at creation, so the same ids recur on every run
            // and after Reset, where PlayFab assigns ids of its own.
            var a = new Account { PlayFabId = ((ulong)(accounts.Count + 1) * 0x9E3779B97F4A7C15UL).ToString("X16") };
            foreach (var c in Title.StartingCurrency) a.Currency[c.Key] = c.Value;
            // Every statistic listed in title.json starts at 0 for a new account, so a new player
            // shows on each leaderboard with 0, where PlayFab lists a player only after the
            // statistic is first set.
            foreach (string s in Title.Statistics.Keys) a.Statistics[s] = 0;
            foreach (var d in Title.StartingReadOnlyData) a.ReadOnlyData[d.Key] = Text(d.Value);
            CloudScript.WriteLevel(a, 1, 0, 0);
            foreach (string id in Title.StartingItems) Grant(a, CatalogItemOf(id));
            accounts.Add(a);
            return a;
        }

        static string FacebookId(string token) => Facebook.Unity.FB.UserIdOfToken(token) ?? throw Fail(InvalidFacebookToken, "Invalid Facebook access token");
        static string GoogleId(string code) => GooglePlayGames.PlayGamesPlatform.UserIdOfCode(code) ?? throw Fail(InvalidGoogleToken, "Invalid Google server auth code");

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest r)
        {
            if (string.IsNullOrEmpty(r.CustomId)) throw Fail(InvalidParams, "CustomId is required");
            return Login(a => a.CustomId == r.CustomId, r.CreateAccount, a => a.CustomId = r.CustomId);
        }
        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest r)
        {
            string id = FacebookId(r.AccessToken);
            return Login(a => a.FacebookId == id, r.CreateAccount, a => a.FacebookId = id);
        }
        internal static LoginResult LoginWithGoogleAccount(LoginWithGoogleAccountRequest r)
        {
            string id = GoogleId(r.ServerAuthCode);
            return Login(a => a.GoogleId == id, r.CreateAccount, a => a.GoogleId = id);
        }

        static void Link(string id, Func<Account, string> get, Action<Account, string> set, bool? force, string service)
        {
            Account me = Me;
            if (get(me) == id) return;
            if (get(me) != null) throw Fail(AccountAlreadyLinked, "This account is already linked to a " + service + " account");
            Account other = accounts.Find(a => get(a) == id);
            if (other != null && force != true) throw Fail(LinkedAccountAlreadyClaimed, "That " + service + " account is already linked to another player");
            if (other != null) set(other, null);
            set(me, id);
        }
        static void Unlink(Func<Account, string> get, Action<Account, string> set, string service)
        {
            if (get(Me) == null) throw Fail(AccountNotLinked, "This account is not linked to a " + service + " account");
            set(Me, null);
        }
        internal static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest r)
        {
            Link(FacebookId(r.AccessToken), a => a.FacebookId, (a, v) => a.FacebookId = v, r.ForceLink, "Facebook");
            return new LinkFacebookAccountResult();
        }
        internal static UnlinkFacebookAccountResult UnlinkFacebookAccount(UnlinkFacebookAccountRequest r)
        {
            Unlink(a => a.FacebookId, (a, v) => a.FacebookId = v, "Facebook");
            return new UnlinkFacebookAccountResult();
        }
        internal static LinkGoogleAccountResult LinkGoogleAccount(LinkGoogleAccountRequest r)
        {
            Link(GoogleId(r.ServerAuthCode), a => a.GoogleId, (a, v) => a.GoogleId = v, r.ForceLink, "Google");
            return new LinkGoogleAccountResult();
        }
        internal static UnlinkGoogleAccountResult UnlinkGoogleAccount(UnlinkGoogleAccountRequest r)
        {
            Unlink(a => a.GoogleId, (a, v) => a.GoogleId = v, "Google");
            return new UnlinkGoogleAccountResult();
        }

        /// <summary>
        /// Always the caller's own account: the SDK request can name another player by PlayFab id,
        /// username, email or display name, but this stub's request has none of those fields.
        /// </summary>
        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
        {
            Account a = Me;
            return new GetAccountInfoResult
            {
                AccountInfo = new UserAccountInfo
                {
                    PlayFabId = a.PlayFabId,
                    TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName },
                    FacebookInfo = a.FacebookId == null ? null : new UserFacebookInfo { FacebookId = a.FacebookId },
                    GoogleInfo = a.GoogleId == null ? null : new UserGoogleInfo { GoogleId = a.GoogleId }
                }
            };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r)
        {
            string name = r.DisplayName;
            if (name == null || name.Length < 3 || name.Length > 25) throw Fail(InvalidParams, "The display name must be 3 to 25 characters long");
            Account me = Me;
            if (accounts.Exists(a => a != me && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw Fail(NameNotAvailable, "Name not available");
            me.DisplayName = name;
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        // ---------- data and statistics ----------
        internal static GetUserDataResult GetUserData(GetUserDataRequest r, bool readOnly)
        {
            return new GetUserDataResult { Data = (readOnly ? Me.ReadOnlyData : Me.Data).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value }) };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            Account me = Me;
            if (r.Data != null) foreach (var d in r.Data) { if (d.Value == null) me.Data.Remove(d.Key); else me.Data[d.Key] = d.Value; }
            return new UpdateUserDataResult();
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest r)
            => new GetPlayerStatisticsResult { Statistics = Me.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList() };

        /// <summary>A statistic listed as "Sum" in title.json adds each update; any other replaces its value.</summary>
        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest r)
        {
            Account me = Me;
            foreach (StatisticUpdate u in r.Statistics ?? new List<StatisticUpdate>()) SetStatistic(me, u.StatisticName, u.Value);
            return new UpdatePlayerStatisticsResult();
        }
        internal static void SetStatistic(Account a, string name, int value)
        {
            // Only Sum is told apart: a statistic listed as Max or Min is also replaced by each
            // update, while PlayFab keeps the higher or the lower value for those.
            bool sum = Title.Statistics.TryGetValue(name, out string aggregation) && aggregation == "Sum";
            a.Statistics[name] = sum && a.Statistics.TryGetValue(name, out int old) ? old + value : value;
        }

        /// <summary>Accounts with the statistic, by value descending (ties: the earlier account first), Position 0-based.</summary>
        static List<PlayerLeaderboardEntry> Ranking(string statistic)
            => accounts.Where(a => a.Statistics.ContainsKey(statistic)).OrderByDescending(a => a.Statistics[statistic])
                .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, Position = i, StatValue = a.Statistics[statistic] })
                .ToList();

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest r)
            => new GetLeaderboardResult { Leaderboard = Ranking(r.StatisticName).Skip(Math.Max(0, r.StartPosition)).Take(r.MaxResultsCount ?? 10).ToList() };

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest r)
        {
            string id = Me.PlayFabId;
            List<PlayerLeaderboardEntry> all = Ranking(r.StatisticName);
            int count = r.MaxResultsCount ?? 10, at = all.FindIndex(e => e.PlayFabId == id);
            int start = at < 0 ? 0 : Math.Max(0, Math.Min(at - count / 2, all.Count - count));
            return new GetLeaderboardAroundPlayerResult { Leaderboard = at < 0 ? new List<PlayerLeaderboardEntry>() : all.Skip(start).Take(count).ToList() };
        }

        // ---------- currency, inventory, catalog ----------
        internal static void AddCurrency(Account a, string code, int amount)
        {
            if (!Title.StartingCurrency.ContainsKey(code)) throw Fail(InvalidParams, "No virtual currency " + code);
            a.Currency[code] = (a.Currency.TryGetValue(code, out int balance) ? balance : 0) + amount;
        }

        /// <summary>A bundle adds its currencies and is not kept; any other item goes to the inventory.</summary>
        internal static ItemInstance Grant(Account a, CatalogItem item)
        {
            var instance = new ItemInstance { ItemId = item.ItemId, ItemClass = item.ItemClass, ItemInstanceId = (++itemCount).ToString("X8") };
            // Of a bundle only BundledVirtualCurrencies is granted; the SDK's
            // CatalogItemBundleInfo also lists BundledItems and BundledResultTables, which this
            // stub lacks, so a bundle here never yields items.
            if (item.Bundle?.BundledVirtualCurrencies != null)
                foreach (var c in item.Bundle.BundledVirtualCurrencies) AddCurrency(a, c.Key, (int)c.Value);
            else a.Inventory.Add(instance);
            return instance;
        }

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest r)
            => new GetUserInventoryResult { Inventory = Me.Inventory, VirtualCurrency = Me.Currency };

        /// <summary>
        /// Allowed for every client here, while PlayFab refuses a client's AddUserVirtualCurrency
        /// unless the title's settings permit it, which they don't by default.
        /// </summary>
        internal static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(AddUserVirtualCurrencyRequest r)
        {
            if (r.Amount < 0) throw Fail(InvalidParams, "Amount must not be negative");
            AddCurrency(Me, r.VirtualCurrency, r.Amount);
            return new ModifyUserVirtualCurrencyResult { VirtualCurrency = r.VirtualCurrency, Balance = Me.Currency[r.VirtualCurrency] };
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest r) => new GetCatalogItemsResult { Catalog = Title.Catalog };

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
        {
            CatalogItem item = CatalogItemOf(r.ItemId);
            if (item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(r.VirtualCurrency ?? "", out uint price))
                throw Fail(ItemNotFound, r.ItemId + " is not sold for " + r.VirtualCurrency);
            if (r.Price != price) throw Fail(WrongPrice, r.ItemId + " costs " + price + " " + r.VirtualCurrency);
            Charge(Me, r.VirtualCurrency, (int)price);
            return new PurchaseItemResult { Items = new List<ItemInstance> { Grant(Me, item) } };
        }
        internal static void Charge(Account a, string code, int price)
        {
            if (!a.Currency.TryGetValue(code, out int balance) || balance < price) throw Fail(InsufficientFunds, "Insufficient funds: " + price + " " + code + " needed, " + balance + " owned");
            a.Currency[code] = balance - price;
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest r)
            => new GetTitleDataResult { Data = Title.TitleData.ToDictionary(d => d.Key, d => Text(d.Value)) };

        // ---------- friends ----------
        internal static GetFriendsListResult GetFriendsList(GetFriendsListRequest r)
            => new GetFriendsListResult { Friends = Me.Friends.Select(Find).Select(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, TitleDisplayName = f.DisplayName }).ToList() };

        internal static AddFriendResult AddFriend(AddFriendRequest r)
        {
            Account me = Me;
            // Only FriendTitleDisplayName is looked up, matched exactly including case; the SDK
            // request can instead name the friend by PlayFab id, username or email, fields this
            // stub lacks.
            Account friend = accounts.Find(a => a.DisplayName != null && a.DisplayName == r.FriendTitleDisplayName) ?? throw Fail(AccountNotFound, "User not found");
            if (friend == me) throw Fail(InvalidParams, "A player can't befriend themselves");
            if (me.Friends.Contains(friend.PlayFabId)) throw Fail(UsersAlreadyFriends, "Already friends");
            me.Friends.Add(friend.PlayFabId);
            return new AddFriendResult { Created = true };
        }

        // ---------- Photon and cloud script ----------
        internal static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest r)
        {
            Me.PhotonToken = Guid.NewGuid().ToString("N");
            return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = Me.PhotonToken };
        }

        /// <summary>Photon's custom authentication (PhotonNetwork.CustomAuthenticationValidator) asks whether the token was issued to that PlayFab id.</summary>
        internal static bool CheckPhotonToken(string playFabId, string token)
            => token != null && accounts.Exists(a => a.PlayFabId == playFabId && a.PhotonToken == token);

        /// <summary>A room event Photon forwards to the title's webhook (PhotonNetwork.WebhookForwarded), from the player with that PlayFab id.</summary>
        internal static void RoomEvent(string playFabId, byte code)
        {
            Account a = accounts.Find(x => x.PlayFabId == playFabId);
            if (a != null) CloudScript.OnRoomEvent(a, code);
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest r)
        {
            // GeneratePlayStreamEvent is not read, so no PlayStream event follows a call, as one
            // would on PlayFab when it is set true.
            JsonElement args = r.FunctionParameter is JsonElement e ? e : default;
            return new ExecuteCloudScriptResult { FunctionName = r.FunctionName, FunctionResult = CloudScript.Run(Me, r.FunctionName, args) };
        }
    }
}
