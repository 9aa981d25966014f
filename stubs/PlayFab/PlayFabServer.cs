// Stands in for the game's PlayFab title (its server): every player's record kept in PlayFabServer.json under
// the data folder (Application.persistentDataPath), the catalog, stores, drop tables and rewards of PlayFabData.json,
// and the record operations the client calls and the server functions share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    public class PlayFabException : Exception
    {
        public readonly string code;

        public PlayFabException(string code, string message) : base(message)
        {
            this.code = code;
        }
    }

    internal class ServerItem
    {
        public string ItemInstanceId;
        public string ItemId;
        public string ItemClass;
        public int RemainingUses;
    }

    internal class PlayerRecord
    {
        public string PlayFabId;
        public string DeviceId;
        public string DeviceModel;
        public string CustomId;
        public string FacebookId;
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        public Dictionary<string, string> GenericIds = new Dictionary<string, string>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<ServerItem> Inventory = new List<ServerItem>();
        public Dictionary<string, string> UserData = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public List<string> Friends = new List<string>();
        public JsonObject Game = new JsonObject();
    }

    internal class ServerState
    {
        public int NextId;
        public Dictionary<string, PlayerRecord> Players = new Dictionary<string, PlayerRecord>();
        public Dictionary<string, string> Sessions = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, string>> SharedGroups = new Dictionary<string, Dictionary<string, string>>();
    }

    internal static class PlayFabServer
    {
        public static readonly string[] Currencies = { "SC", "HC", "AP" };
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static ServerState s_state;
        static string s_path;
        static JsonObject s_data;

        // The title's own data file: catalog, stores, drop tables, rewards.
        public static JsonObject Data
        {
            get
            {
                if (s_data == null)
                {
                    using (Stream s = typeof(PlayFabServer).Assembly.GetManifestResourceStream("PlayFab.PlayFabData.json"))
                    {
                        s_data = JsonNode.Parse(s).AsObject();
                    }
                }
                return s_data;
            }
        }

        public static ServerState State
        {
            get
            {
                string path = Path.Combine(UnityEngine.Application.persistentDataPath, "PlayFabServer.json");
                if (s_state == null || s_path != path)
                {
                    s_path = path;
                    s_state = File.Exists(path) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), s_json) : new ServerState();
                }
                return s_state;
            }
        }

        public static void Save()
        {
            File.WriteAllText(s_path, JsonSerializer.Serialize(State, s_json));
        }

        // Drops what a failed call changed: the record is read again from its file.
        public static void Discard()
        {
            s_state = null;
        }

        public static PlayFabException Error(string code, string message)
        {
            return new PlayFabException(code, message);
        }

        public static long Now
        {
            get { return UnityEngine.Engine.now; }
        }

        // Sessions
        public static PlayerRecord Player(string sessionTicket)
        {
            string id;
            if (string.IsNullOrEmpty(sessionTicket) || !State.Sessions.TryGetValue(sessionTicket, out id))
            {
                throw Error("NotAuthenticated", "The session ticket is not valid; sign in again.");
            }
            return State.Players[id];
        }

        public static PlayerRecord Find(string playFabId)
        {
            PlayerRecord p;
            if (playFabId == null || !State.Players.TryGetValue(playFabId, out p))
            {
                throw Error("AccountNotFound", "No player " + playFabId);
            }
            return p;
        }

        public static PlayerRecord FindBy(Func<PlayerRecord, bool> match)
        {
            return State.Players.Values.FirstOrDefault(match);
        }

        // Signs in the player that matches, creating one if asked.
        public static LoginResult Login(Func<PlayerRecord, bool> match, bool createAccount, Action<PlayerRecord> fill)
        {
            PlayerRecord p = State.Players.Values.FirstOrDefault(match);
            bool created = false;
            if (p == null)
            {
                if (!createAccount)
                {
                    throw Error("AccountNotFound", "User not found");
                }
                p = new PlayerRecord();
                p.PlayFabId = (++State.NextId * 7919L + 0x1A2B3C4D).ToString("X16");
                foreach (var vc in Data["InitialVirtualCurrency"].AsObject())
                {
                    p.VirtualCurrency[vc.Key] = (int)vc.Value;
                }
                p.Game = (JsonObject)Data["InitialGame"].DeepClone();
                fill(p);
                State.Players[p.PlayFabId] = p;
                created = true;
            }
            return SignIn(p, created);
        }

        public static LoginResult SignIn(PlayerRecord p, bool created)
        {
            string ticket = p.PlayFabId + "-" + Guid.NewGuid().ToString("N");
            State.Sessions[ticket] = p.PlayFabId;
            var payload = new GetPlayerCombinedInfoResultPayload();
            payload.AccountInfo = AccountInfo(p);
            payload.UserVirtualCurrency = new Dictionary<string, int>(p.VirtualCurrency);
            payload.UserData = Records(p.UserData);
            payload.UserReadOnlyData = new Dictionary<string, UserDataRecord>();
            foreach (var pair in p.Game)
            {
                payload.UserReadOnlyData[pair.Key] = new UserDataRecord { Value = pair.Value == null ? null : pair.Value.ToJsonString() };
            }
            payload.TitleData = new Dictionary<string, string>();
            foreach (var pair in Data["TitleData"].AsObject())
            {
                payload.TitleData[pair.Key] = (string)pair.Value;
            }
            return new LoginResult { PlayFabId = p.PlayFabId, SessionTicket = ticket, NewlyCreated = created, InfoResultPayload = payload };
        }

        public static UserAccountInfo AccountInfo(PlayerRecord p)
        {
            return new UserAccountInfo
            {
                PlayFabId = p.PlayFabId, Username = p.Username, Email = p.Email, DisplayName = p.DisplayName,
                CustomId = p.CustomId, AndroidDeviceId = p.DeviceId, AndroidDevice = p.DeviceModel,
                FacebookInfo = p.FacebookId == null ? null : new UserFacebookInfo { FacebookId = p.FacebookId, FullName = p.DisplayName },
            };
        }

        public static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data)
        {
            var records = new Dictionary<string, UserDataRecord>();
            foreach (var pair in data)
            {
                records[pair.Key] = new UserDataRecord { Value = pair.Value };
            }
            return records;
        }

        // Facebook tokens are "test-token-<facebook user id>" (what the Facebook stand-in hands out).
        public static string FacebookId(string token)
        {
            const string prefix = "test-token-";
            if (string.IsNullOrEmpty(token) || !token.StartsWith(prefix) || token.Length == prefix.Length)
            {
                throw Error("InvalidFacebookToken", "The Facebook access token is not valid");
            }
            return token.Substring(prefix.Length);
        }

        // Links an identity to p unless another player holds it.
        public static void Claim(PlayerRecord p, Func<PlayerRecord, bool> holds, Action link)
        {
            if (State.Players.Values.Any(o => o != p && holds(o)))
            {
                throw Error("AccountAlreadyLinked", "That account is already linked to another player");
            }
            link();
        }

        public static void SetDisplayName(PlayerRecord p, string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25)
            {
                throw Error("InvalidParams", "A display name has 3 to 25 characters");
            }
            if (State.Players.Values.Any(o => o != p && o.DisplayName == name))
            {
                throw Error("NameNotAvailable", "Name not available");
            }
            p.DisplayName = name;
        }

        // Currencies and items
        public static int Balance(PlayerRecord p, string currency)
        {
            int v;
            return p.VirtualCurrency.TryGetValue(currency, out v) ? v : 0;
        }

        public static void Charge(PlayerRecord p, string currency, int price)
        {
            if (price < 0)
            {
                throw Error("InvalidParams", "Negative price");
            }
            if (Balance(p, currency) < price)
            {
                throw Error("InsufficientFunds", string.Format("Insufficient funds: {0} {1} needed, {2} held", price, currency, Balance(p, currency)));
            }
            p.VirtualCurrency[currency] = Balance(p, currency) - price;
        }

        public static List<CatalogItem> Catalog()
        {
            return Data["Catalog"].Deserialize<List<CatalogItem>>(s_json);
        }

        public static List<StoreItem> Store(string storeId)
        {
            JsonNode store = Data["Stores"][storeId ?? string.Empty];
            if (store == null)
            {
                throw Error("ItemNotFound", "No store " + storeId);
            }
            return store.Deserialize<List<StoreItem>>(s_json);
        }

        // A store receipt is valid when it names the store product id (CustomData[productKey]) of a catalog item;
        // the player then gets that item's bundle.
        public static void ValidateReceipt(PlayerRecord p, string receipt, string productKey)
        {
            foreach (CatalogItem item in Catalog())
            {
                string productId = item.CustomData == null ? null : (string)JsonNode.Parse(item.CustomData)[productKey];
                if (productId != null && receipt != null && receipt.Contains("\"" + productId + "\""))
                {
                    Grant(p, item.ItemId, 1);
                    GrantBundle(p, item.ItemId);
                    return;
                }
            }
            throw Error("InvalidReceipt", "The receipt names no product of the catalog");
        }

        // A bundle's items and currencies go to the player with the bundle itself.
        public static void GrantBundle(PlayerRecord p, string itemId)
        {
            JsonObject item = CatalogItem(itemId);
            JsonNode bundle = item == null ? null : item["Bundle"];
            if (bundle == null)
            {
                return;
            }
            foreach (JsonNode id in bundle["BundledItems"].AsArray())
            {
                Grant(p, (string)id, 1);
            }
            if (bundle["BundledVirtualCurrencies"] != null)
            {
                foreach (var vc in bundle["BundledVirtualCurrencies"].AsObject())
                {
                    Grant(p, vc.Key, (int)vc.Value);
                }
            }
        }

        // The dobble or power a card unlocks: "Dobble_2" for "DobbleCard_2"; null for other items.
        public static string CardUnlock(string itemId)
        {
            foreach (var card in Data["CardUnlocks"].AsObject())
            {
                if (itemId.StartsWith(card.Key))
                {
                    return (string)card.Value + itemId.Substring(card.Key.Length);
                }
            }
            return null;
        }

        public static JsonObject CatalogItem(string itemId)
        {
            foreach (JsonNode item in Data["Catalog"].AsArray())
            {
                if ((string)item["ItemId"] == itemId)
                {
                    return item.AsObject();
                }
            }
            return null;
        }

        // "Dobbles" for a dobble id (Dobble_N), "Powers" for a power id (Power_N): characters a player unlocks.
        public static string UnlockKind(string itemId)
        {
            foreach (var unlock in Data["Unlocks"].AsObject())
            {
                if (itemId.StartsWith(unlock.Key))
                {
                    return (string)unlock.Value;
                }
            }
            return null;
        }

        // Adds count of an item: a currency, a counter statistic, an unlocked character or a stack in the inventory.
        public static ServerItem Grant(PlayerRecord p, string itemId, int count)
        {
            string kind = UnlockKind(itemId);
            if (kind != null)
            {
                JsonObject owned = p.Game[kind] as JsonObject;
                if (owned == null)
                {
                    owned = new JsonObject();
                    p.Game[kind] = owned;
                }
                if (owned[itemId] == null)
                {
                    owned[itemId] = new JsonObject { ["id"] = itemId, ["level"] = 1 };
                }
                return null;
            }
            if (Currencies.Contains(itemId))
            {
                p.VirtualCurrency[itemId] = Balance(p, itemId) + count;
                return null;
            }
            if (Data["Counters"].AsArray().Any(c => (string)c == itemId))
            {
                int v;
                p.Statistics.TryGetValue(itemId, out v);
                p.Statistics[itemId] = v + count;
                return null;
            }
            if (count > 0 && CardUnlock(itemId) != null)
            {
                Grant(p, CardUnlock(itemId), 1);
            }
            ServerItem stack = p.Inventory.FirstOrDefault(i => i.ItemId == itemId);
            if (stack == null)
            {
                JsonObject catalog = CatalogItem(itemId);
                stack = new ServerItem { ItemInstanceId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper(), ItemId = itemId };
                stack.ItemClass = catalog == null ? null : (string)catalog["ItemClass"];
                p.Inventory.Add(stack);
            }
            stack.RemainingUses += count;
            if (stack.RemainingUses <= 0)
            {
                p.Inventory.Remove(stack);
            }
            return stack;
        }

        public static ItemInstance Instance(ServerItem item)
        {
            return new ItemInstance { ItemInstanceId = item.ItemInstanceId, ItemId = item.ItemId, ItemClass = item.ItemClass, RemainingUses = item.RemainingUses };
        }

        public static ServerItem Consume(PlayerRecord p, string itemInstanceId, int count)
        {
            ServerItem item = p.Inventory.FirstOrDefault(i => i.ItemInstanceId == itemInstanceId);
            if (item == null)
            {
                throw Error("ItemNotFound", "No item instance " + itemInstanceId);
            }
            if (item.RemainingUses < count)
            {
                throw Error("InsufficientFunds", "Not enough uses left of " + item.ItemId);
            }
            item.RemainingUses -= count;
            if (item.RemainingUses == 0)
            {
                p.Inventory.Remove(item);
            }
            return item;
        }
    }
}
