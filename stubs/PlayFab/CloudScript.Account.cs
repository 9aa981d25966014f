// Stands in for the game's CloudScript: the player's state, its sync, tutorial and account functions.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace PlayFab.Internal
{
    internal static partial class CloudScript
    {
        static void RegisterAccount()
        {
            Register("initializePlayer", c => { Sync(c); c.me.Game["Initialized"] = true; return PlayerState(c.me); });
            Register("initPlayer", c => { Sync(c); c.me.Game["Initialized"] = true; return null; });
            Register("syncData", c => { Sync(c); return null; });
            Register("skipTutorial", c =>
            {
                if (c.me.Game["TutorialSkipped"] != null)
                {
                    throw PlayFabServer.Error("InvalidParams", "The tutorial reward was already given");
                }
                c.me.Game["TutorialSkipped"] = true;
                var rewards = Counts(Rewards("SkipTutorial")).ToList();
                JsonObject mail = SendMail(c.me, (int)MailKind.Reward, "system", "LOC_SKIP_TUTORIAL", rewards);
                string nick;
                c.me.UserData.TryGetValue("NickName", out nick);
                return new JsonObject
                {
                    ["mailUniqueKey"] = mail["uniqueKey"].ToString(), ["nickName"] = nick ?? c.me.DisplayName ?? string.Empty,
                    ["nowCurrentPlayerHC"] = PlayFabServer.Balance(c.me, "HC") + rewards.Where(r => r.Key == "HC").Sum(r => r.Value), ["nowCurrentPlayerExp"] = Stat(c.me, "Experience"), ["nowCurrentPlayerStar"] = Stat(c.me, "DobbleStar"),
                };
            });
            Register("addTutorialGem", c =>
            {
                PlayFabServer.Grant(c.me, "HC", int.Parse(c.Arg("gem")));
                return new JsonObject { ["nowCurrentPlayerHC"] = PlayFabServer.Balance(c.me, "HC") };
            });
            Register("resetProfile", c =>
            {
                if (c.Json("playerIds").AsArray().Any(id => id.ToString() != c.me.PlayFabId))
                {
                    throw PlayFabServer.Error("InvalidParams", "A player can only reset its own progress");
                }
                c.me.VirtualCurrency.Clear();
                c.me.Inventory.Clear();
                c.me.Statistics.Clear();
                c.me.Game = (JsonObject)Copy(PlayFabServer.Data["InitialGame"]);
                foreach (string key in c.me.UserData.Keys.Where(k => k != "NickName" && k != "IconId" && k != "IconUrl" && k != "PushNotificationId").ToList())
                {
                    c.me.UserData.Remove(key);
                }
                return GrantAll(c.me, Counts((JsonObject)Copy(PlayFabServer.Data["InitialVirtualCurrency"])));
            });
            Register("cheat", c => GrantAll(c.me, c.Json("mailContent").AsArray().Select(i => new KeyValuePair<string, int>(i["id"].ToString(), I(i["count"])))));
            Register("getAccountInfo", c =>
            {
                string userId = c.Opt("userId"), nickName = c.Opt("nickName"), username = c.Opt("username");
                PlayerRecord p = PlayFabServer.FindBy(o => (!string.IsNullOrEmpty(userId) && o.PlayFabId == userId)
                    || (!string.IsNullOrEmpty(nickName) && (Nick(o) == nickName || o.DisplayName == nickName))
                    || (!string.IsNullOrEmpty(username) && (o.Username == username || o.DisplayName == username || Nick(o) == username)));
                if (p == null)
                {
                    throw PlayFabServer.Error("AccountNotFound", "No player found");
                }
                return Account(p);
            });
            Register("linkFacebookAccount", c =>
            {
                string facebookId = PlayFabServer.FacebookId(c.Arg("facebookToken"));
                PlayFabServer.Claim(c.me, o => o.FacebookId == facebookId, () => c.me.FacebookId = facebookId);
                return null;
            });
            Register("getSimplifiedPlayerInfo", c => new JsonObject
            {
                ["players"] = new JsonArray(c.Json("playerIds").AsArray().Select(id => PlayFabServer.FindBy(o => o.PlayFabId == id.ToString()))
                    .Where(p => p != null).Select(p => (JsonNode)Simplified(p)).ToArray()),
            });
            Register("getLastBattleDobbleInfo", c =>
            {
                PlayerRecord p = PlayFabServer.Find(c.Arg("playfabId"));
                return new JsonObject { ["dobbles"] = Levels(p, "Dobbles"), ["powers"] = Levels(p, "Powers") };
            });
            Register("updateNotificationStatus", c =>
            {
                JsonObject status = Obj(PlayFabServer.Find(c.Arg("playfabId")).Game, "NotificationStatus");
                string day = System.DateTimeOffset.FromUnixTimeMilliseconds(PlayFabServer.Now).UtcDateTime.ToString("M_d");
                JsonObject count = Obj(status, "NotificationCount");
                count[day] = I(count[day]) + 1;
                foreach (string old in count.Select(pair => pair.Key).Where(k => k != day).ToList())
                {
                    count.Remove(old);
                }
                status["LastNotificationTime"] = PlayFabServer.Now;
                return null;
            });
        }

        // Stores what the client syncs: currencies, level, experience, PVE progress, tutorial progress and the dobbles,
        // powers and symbols it holds.
        static void Sync(Call c)
        {
            JsonObject sync = c.Json("syncData").AsObject();
            if (sync["VirtualCurrency"] is JsonObject vc)
            {
                foreach (var pair in vc)
                {
                    c.me.VirtualCurrency[pair.Key] = I(pair.Value);
                }
            }
            if (sync["PlayerAttribute"] is JsonObject attr)
            {
                if (attr["NickName"] != null) c.me.UserData["NickName"] = attr["NickName"].ToString();
                if (attr["Level"] != null) c.me.Statistics["Level"] = I(attr["Level"]);
                if (attr["Experience"] != null) c.me.Statistics["Experience"] = I(attr["Experience"]);
                if (attr["PVEProgressInfo"] is JsonObject pve)
                {
                    foreach (var pair in pve)
                    {
                        Obj(c.me.Game, "PVEProgress")[pair.Key] = Copy(pair.Value);
                    }
                }
                if (attr["TutorialProgress"] != null) c.me.Game["TutorialProgress"] = Copy(attr["TutorialProgress"]);
            }
            if (sync["Actives"] is JsonObject actives)
            {
                foreach (string list in new[] { "DobbleCharacters", "Powers" })
                {
                    foreach (JsonNode id in (actives[list] as JsonArray) ?? new JsonArray())
                    {
                        PlayFabServer.Grant(c.me, id.ToString(), 1);
                    }
                }
                foreach (JsonNode id in (actives["Symbols"] as JsonArray) ?? new JsonArray())
                {
                    Obj(c.me.Game, "Symbols")[id.ToString()] = id.ToString();
                }
            }
        }

        // Everything the client loads after signing in.
        static JsonObject PlayerState(PlayerRecord p)
        {
            var state = new JsonObject
            {
                ["VirtualCurrency"] = new JsonObject(p.VirtualCurrency.Select(pair => new KeyValuePair<string, JsonNode>(pair.Key, pair.Value))),
                ["Statistics"] = new JsonObject(p.Statistics.Select(pair => new KeyValuePair<string, JsonNode>(pair.Key, pair.Value))),
                ["UserData"] = new JsonObject(p.UserData.Select(pair => new KeyValuePair<string, JsonNode>(pair.Key, pair.Value))),
                ["Inventory"] = new JsonArray(p.Inventory.Select(i => (JsonNode)StackJson(i)).ToArray()),
                ["DisplayName"] = p.DisplayName,
                ["ServerTime"] = PlayFabServer.Now,
            };
            foreach (string key in new[] { "PVEProgress", "Dobbles", "Powers", "Symbols", "TutorialProgress", "LoginReward", "SocialRewards", "NotificationStatus" })
            {
                if (p.Game[key] != null)
                {
                    state[key] = Copy(p.Game[key]);
                }
            }
            state["KeyRewardTutorial"] = p.Game["Arena"]?["keyTutorial"]?.GetValue<bool>() ?? false;
            return state;
        }

        static string Nick(PlayerRecord p)
        {
            string nick;
            return p.UserData.TryGetValue("NickName", out nick) ? nick : null;
        }

        static JsonObject Account(PlayerRecord p)
        {
            string inviter;
            p.UserData.TryGetValue("InviterId", out inviter);
            return new JsonObject
            {
                ["userId"] = p.PlayFabId, ["userName"] = p.Username, ["nickName"] = Nick(p), ["deviceId"] = p.DeviceId, ["deviceName"] = p.DeviceModel,
                ["playrealId"] = p.CustomId, ["facebookId"] = p.FacebookId, ["inviterId"] = inviter,
            };
        }

        static JsonObject Simplified(PlayerRecord p)
        {
            string icon, url;
            p.UserData.TryGetValue("IconId", out icon);
            p.UserData.TryGetValue("IconUrl", out url);
            return new JsonObject
            {
                ["id"] = p.PlayFabId, ["nickName"] = Nick(p) ?? p.DisplayName, ["iconId"] = icon, ["iconUrl"] = url,
                ["duelPoint"] = Stat(p, "DuelPoint"), ["exp"] = Stat(p, "Experience"),
            };
        }

        static JsonArray Levels(PlayerRecord p, string kind)
        {
            var list = new JsonArray();
            foreach (var pair in (p.Game[kind] as JsonObject) ?? new JsonObject())
            {
                list.Add(new JsonObject { ["id"] = pair.Key, ["level"] = I(pair.Value["level"]) });
            }
            return list;
        }
    }
}
