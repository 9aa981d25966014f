// Stands in for the game's CloudScript (the title's server functions). Each function does plainly what its
// name and arguments say over the caller's record; arguments are the string map the client sends, the answer is
// a JSON text. A fault ends the call with an error named after the game's error code (InsufficientFunds, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    // The kinds of mail the client sorts by (MailInfo.type).
    internal enum MailKind
    {
        Reward = 0,
        DuelReward = 1,
        PVPResult = 2,
        DailySoloReward = 8,
        FriendRequest = 10,
        FriendGift = 13,
    }

    internal static partial class CloudScript
    {
        class Call
        {
            public PlayerRecord me;
            public Dictionary<string, string> args;

            public string Arg(string key)
            {
                string v;
                if (args == null || !args.TryGetValue(key, out v) || v == null)
                {
                    throw PlayFabServer.Error("InvalidParams", "Missing argument " + key);
                }
                return v;
            }

            public string Opt(string key)
            {
                string v;
                return args != null && args.TryGetValue(key, out v) ? v : null;
            }

            public JsonNode Json(string key)
            {
                return JsonNode.Parse(Arg(key));
            }
        }

        static readonly Dictionary<string, Func<Call, JsonNode>> s_functions = new Dictionary<string, Func<Call, JsonNode>>();

        static void Register(string name, Func<Call, JsonNode> function)
        {
            s_functions[name] = function;
        }

        public static ExecuteCloudScriptResult Execute(PlayerRecord me, ExecuteCloudScriptRequest request)
        {
            if (s_functions.Count == 0)
            {
                RegisterAccount();
                RegisterGame();
                RegisterSocial();
                RegisterArena();
                RegisterEvents();
                RegisterDailySolo();
            }
            Func<Call, JsonNode> function;
            if (request.FunctionName == null || !s_functions.TryGetValue(request.FunctionName, out function))
            {
                throw PlayFabServer.Error("CloudScriptNotFound", "No server function " + request.FunctionName);
            }
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Revision = Revision };
            try
            {
                JsonNode answer = function(new Call { me = me, args = request.FunctionParameter as Dictionary<string, string> });
                result.FunctionResult = (answer ?? new JsonObject()).ToJsonString();
            }
            catch (PlayFabException e)
            {
                PlayFabServer.Discard();
                result.Error = new ScriptExecutionError { Error = e.code, Message = e.Message };
            }
            return result;
        }

        public static int Revision
        {
            get { return I(PlayFabServer.Data["TitleData"]["CloudScriptRevision"]); }
        }

        // JSON helpers: numbers may be held as text, as in the records the game reads.
        static int I(JsonNode n)
        {
            return n == null ? 0 : (int)double.Parse(n.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        static long L(JsonNode n)
        {
            return n == null ? 0 : (long)double.Parse(n.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        static JsonObject Obj(JsonObject parent, string key)
        {
            JsonObject o = parent[key] as JsonObject;
            if (o == null)
            {
                o = new JsonObject();
                parent[key] = o;
            }
            return o;
        }

        static JsonArray Arr(JsonObject parent, string key)
        {
            JsonArray a = parent[key] as JsonArray;
            if (a == null)
            {
                a = new JsonArray();
                parent[key] = a;
            }
            return a;
        }

        static JsonNode Copy(JsonNode n)
        {
            return n == null ? null : n.DeepClone();
        }

        static int Stat(PlayerRecord p, string key)
        {
            int v;
            return p.Statistics.TryGetValue(key, out v) ? v : 0;
        }

        static JsonObject Rewards(string name)
        {
            return (JsonObject)Copy(PlayFabServer.Data["Rewards"][name]);
        }

        static long DayStart(long ms)
        {
            return ms - ms % 86400000L;
        }

        // Grants each {id: count} and answers the new totals: {"SpecialItems": {id: total}, "Inventory": [stacks]}.
        static JsonObject GrantAll(PlayerRecord p, IEnumerable<KeyValuePair<string, int>> items)
        {
            var special = new JsonObject();
            var stacks = new List<ServerItem>();
            foreach (var item in items)
            {
                string unlock = PlayFabServer.CardUnlock(item.Key);
                bool had = unlock == null || Owns(p, unlock);
                ServerItem stack = PlayFabServer.Grant(p, item.Key, item.Value);
                if (!had && Owns(p, unlock))
                {
                    special[unlock] = Total(p, unlock);
                }
                if (stack == null)
                {
                    special[item.Key] = Total(p, item.Key);
                }
                else if (!stacks.Contains(stack))
                {
                    stacks.Add(stack);
                }
            }
            return new JsonObject { ["SpecialItems"] = special, ["Inventory"] = new JsonArray(stacks.Select(s => (JsonNode)StackJson(s)).ToArray()) };
        }

        static bool Owns(PlayerRecord p, string id)
        {
            JsonNode owned = p.Game[PlayFabServer.UnlockKind(id)];
            return owned != null && owned[id] != null;
        }

        static int Total(PlayerRecord p, string id)
        {
            if (PlayFabServer.Currencies.Contains(id))
            {
                return PlayFabServer.Balance(p, id);
            }
            string kind = PlayFabServer.UnlockKind(id);
            return kind == null ? Stat(p, id) : I(p.Game[kind][id]["level"]);
        }

        static JsonObject StackJson(ServerItem stack)
        {
            return new JsonObject { ["ItemInstanceId"] = stack.ItemInstanceId, ["ItemId"] = stack.ItemId, ["Count"] = stack.RemainingUses };
        }

        static IEnumerable<KeyValuePair<string, int>> Counts(JsonObject items)
        {
            return items.Select(pair => new KeyValuePair<string, int>(pair.Key, I(pair.Value)));
        }

        // Mail: {uniqueKey, emailType, sender, title, timestamp, picked, content, attachements: [{id, count}]}.
        static JsonObject SendMail(PlayerRecord to, int type, string sender, string title, IEnumerable<KeyValuePair<string, int>> attachments)
        {
            string key = Guid.NewGuid().ToString("N");
            var list = new JsonArray();
            foreach (var item in attachments)
            {
                list.Add(new JsonObject { ["id"] = item.Key, ["count"] = item.Value.ToString() });
            }
            var mail = new JsonObject
            {
                ["uniqueKey"] = key, ["emailType"] = type, ["sender"] = sender, ["title"] = title,
                ["timestamp"] = PlayFabServer.Now, ["picked"] = false, ["content"] = string.Empty, ["attachements"] = list,
            };
            Obj(to.Game, "Mails")[key] = mail;
            return (JsonObject)Copy(mail);
        }

        static IEnumerable<KeyValuePair<string, int>> Attachments(JsonObject mail)
        {
            return mail["attachements"].AsArray().Select(a => new KeyValuePair<string, int>(a["id"].ToString(), I(a["count"])));
        }

        // Grants and marks picked the attachments of the mails named.
        static JsonObject PickMails(PlayerRecord p, IEnumerable<string> keys)
        {
            var grants = new List<KeyValuePair<string, int>>();
            foreach (string key in keys)
            {
                JsonObject mail = Obj(p.Game, "Mails")[key] as JsonObject;
                if (mail == null)
                {
                    throw PlayFabServer.Error("InvalidParams", "No mail " + key);
                }
                if (!(bool)mail["picked"])
                {
                    mail["picked"] = true;
                    grants.AddRange(Attachments(mail));
                }
            }
            return GrantAll(p, grants);
        }

        // A box's contents from its drop table: everything listed under Guaranteed, plus Rolls picks from Random by weight.
        static List<KeyValuePair<string, int>> Roll(string boxId)
        {
            JsonNode table = PlayFabServer.Data["DropTables"][boxId];
            if (table == null)
            {
                throw PlayFabServer.Error("ItemNotFound", "No drop table for " + boxId);
            }
            var items = Counts((JsonObject)Copy(table["Guaranteed"])).ToList();
            JsonArray random = table["Random"].AsArray();
            int total = random.Sum(r => I(r["Weight"]));
            var rng = new Random();
            for (int i = 0; i < I(table["Rolls"]); i++)
            {
                int pick = rng.Next(total);
                foreach (JsonNode r in random)
                {
                    pick -= I(r["Weight"]);
                    if (pick < 0)
                    {
                        items.Add(new KeyValuePair<string, int>(r["ItemId"].ToString(), I(r["Count"])));
                        break;
                    }
                }
            }
            return items;
        }

        static JsonArray ItemList(IEnumerable<KeyValuePair<string, int>> items)
        {
            var list = new JsonArray();
            foreach (var item in items)
            {
                list.Add(new JsonObject { ["id"] = item.Key, ["count"] = item.Value });
            }
            return list;
        }
    }
}
