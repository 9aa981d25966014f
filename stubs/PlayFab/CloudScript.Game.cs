// Stands in for the game's CloudScript: mail, rewards, shop, boxes, level-ups, duels, ladders and daily missions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace PlayFab.Internal
{
    internal static partial class CloudScript
    {
        static void RegisterGame()
        {
            // Mail
            Register("getMailList", c => new JsonObject { ["mails"] = Mails(c.me, m => I(m["emailType"]) != (int)MailKind.FriendGift) });
            Register("getFriendGiftMailList", c => new JsonObject { ["mails"] = Mails(c.me, m => I(m["emailType"]) == (int)MailKind.FriendGift && !(bool)m["picked"]) });
            Register("removeMail", c =>
            {
                foreach (JsonNode key in c.Json("email_tokens").AsArray())
                {
                    Obj(c.me.Game, "Mails").Remove(key.ToString());
                }
                return null;
            });
            Register("getMailAttachments", c => PickMails(c.me, c.Json("email_tokens").AsArray().Select(k => k.ToString())));

            // Rewards
            Register("getPVEMissionRewards", c =>
            {
                // the level's server rewards (PVEReward.xml's IsServerReward rows): the first win pays First, a later one Farm
                JsonArray won = Arr(c.me.Game, "PVEMissionRewards");
                bool first = !won.Any(id => id.ToString() == c.Arg("pveMissionId"));
                if (first)
                {
                    won.Add(c.Arg("pveMissionId"));
                }
                JsonNode level = Rewards("PVEMission")[c.Arg("pveMissionId")];
                var items = level == null ? new List<KeyValuePair<string, int>>() : Counts((JsonObject)level[first ? "First" : "Farm"]).Where(r => r.Value > 0).ToList();
                return new JsonObject
                {
                    ["mail"] = items.Count == 0 ? null : SendMail(c.me, (int)MailKind.Reward, "system", "LOC_PVE_MISSION_REWARD " + c.Arg("pveCompleteChapterId") + " " + c.Arg("pveMissionId"), items),
                };
            });
            Register("getPveVideoReward", c => { PlayFabServer.Grant(c.me, "SC", int.Parse(c.Arg("gold"))); return new JsonObject { ["currentGold"] = PlayFabServer.Balance(c.me, "SC") }; });
            Register("getGachaVideoReward", c => { PlayFabServer.Grant(c.me, "SC", int.Parse(c.Arg("gold"))); return new JsonObject { ["currentGold"] = PlayFabServer.Balance(c.me, "SC") }; });
            Register("getLoginReward", c =>
            {
                JsonObject login = Obj(c.me.Game, "LoginReward");
                if (L(login["nextGetRewardTimestamp"]) > PlayFabServer.Now)
                {
                    throw PlayFabServer.Error("InvalidParams", "Today's login reward was already given");
                }
                JsonArray days = PlayFabServer.Data["Rewards"]["Login"].AsArray();
                int day = Math.Max(1, I(login["dayIndex"]));
                // A box of the day comes opened: the mail holds its contents.
                var rewards = Counts((JsonObject)Copy(days[(day - 1) % days.Count]))
                    .SelectMany(r => PlayFabServer.Data["DropTables"][r.Key] == null ? new[] { r } : Enumerable.Range(0, r.Value).SelectMany(n => Roll(r.Key)));
                JsonObject mail = SendMail(c.me, (int)MailKind.Reward, "system", "LOC_LOGIN_REWARD", rewards);
                login["dayIndex"] = day + 1;
                login["nextGetRewardTimestamp"] = DayStart(PlayFabServer.Now) + 86400000L;
                return new JsonObject { ["mail"] = mail, ["nextGetLoginRewardTimestamp"] = L(login["nextGetRewardTimestamp"]) };
            });
            Register("getDailyMissionReward", c =>
            {
                var rewards = c.Json("playerReward").AsArray().Select(r => new KeyValuePair<string, int>(r["id"].ToString(), I(r["count"]))).ToList();
                string data;
                JsonObject status = c.me.UserData.TryGetValue("DailyMissionStatus", out data) ? JsonNode.Parse(data).AsObject() : null;
                if (status == null)
                {
                    throw PlayFabServer.Error("InvalidParams", "No daily missions were uploaded");
                }
                if (c.Arg("progressReward") == "true")
                {
                    status["rewardRecord"] = I(status["rewardRecord"]) + 1;
                }
                else
                {
                    JsonObject mission = Obj(status, "missionsStatus")[c.Arg("reward_type")] as JsonObject;
                    if (mission == null || !(bool)mission["isFinished"] || (bool)mission["isGotReward"])
                    {
                        throw PlayFabServer.Error("InvalidParams", "That mission has no reward to give");
                    }
                    mission["isGotReward"] = true;
                }
                c.me.UserData["DailyMissionStatus"] = status.ToJsonString();
                // Currencies and items are granted at once, as the client adds them; a box comes opened: a mail holds its contents.
                var boxes = rewards.Where(r => PlayFabServer.Data["DropTables"][r.Key] != null).ToList();
                GrantAll(c.me, rewards.Except(boxes));
                JsonObject mail = boxes.Count == 0 ? null
                    : SendMail(c.me, (int)MailKind.Reward, "system", "LOC_DAILY_MISSION_REWARD", boxes.SelectMany(b => Enumerable.Range(0, b.Value).SelectMany(n => Roll(b.Key))));
                return new JsonObject { ["mail"] = mail, ["status"] = status.DeepClone() };
            });

            // Shop and items
            Register("getAvailableStoreActivitiesIds", c => new JsonObject
            {
                ["ids"] = new JsonArray(PlayFabServer.Data["StoreActivities"].AsArray().Where(a => !Arr(c.me.Game, "FinishedActivities").Any(f => f.ToString() == a.ToString())).Select(Copy).ToArray()),
            });
            Register("getShopData", c =>
            {
                JsonObject shop = FreeBoxes(c.me);
                var cards = new JsonArray();
                foreach (JsonNode card in PlayFabServer.Data["ShopCards"].AsArray())
                {
                    JsonObject left = (JsonObject)card.DeepClone();
                    left["leftPurchaseCount"] = I(card["leftPurchaseCount"]) - I(Obj(c.me.Game, "CardPurchases")[card["cardID"].ToString()]);
                    cards.Add(left);
                }
                shop["cards"] = cards;
                shop["dtEnd"] = DayStart(PlayFabServer.Now) + 86400000L;
                return shop;
            });
            Register("openFreeBox", c =>
            {
                JsonObject free = Obj(c.me.Game, "FreeBoxes");
                JsonObject shop = FreeBoxes(c.me);
                if (I(shop["freeBoxAvailableNum"]) == 0)
                {
                    throw PlayFabServer.Error("InvalidParams", "No free box is available yet");
                }
                long cooldown = L(PlayFabServer.Data["FreeBoxCooldownSeconds"]) * 1000;
                long next = L(free["next"]);
                free["next"] = Math.Max(next, PlayFabServer.Now - cooldown) + cooldown;
                string box = PlayFabServer.Data["FreeBox"].ToString();
                JsonObject answer = FreeBoxes(c.me);
                answer["mail"] = SendMail(c.me, (int)MailKind.Reward, "system", box, Roll(box));
                return answer;
            });
            Register("consumeItem", c => new JsonObject { ["item"] = StackJson(PlayFabServer.Consume(c.me, c.Arg("itemInstanceId"), int.Parse(c.Arg("count")))) });
            Register("openRewardBox", c =>
            {
                ServerItem box = c.me.Inventory.FirstOrDefault(i => i.ItemInstanceId == c.Arg("itemInstanceId"));
                if (box == null || box.ItemId != c.Arg("itemId"))
                {
                    throw PlayFabServer.Error("ItemNotFound", "No box " + c.Arg("itemId") + " with that instance id");
                }
                List<KeyValuePair<string, int>> contents = Roll(box.ItemId);
                PlayFabServer.Consume(c.me, box.ItemInstanceId, 1);
                JsonObject answer = GrantAll(c.me, contents);
                answer["Inventory"].AsArray().Add(StackJson(box));
                answer["rewardItems"] = ItemList(contents);
                return answer;
            });
            Register("purchaseCard", c =>
            {
                int num = int.Parse(c.Arg("num"));
                JsonNode card = PlayFabServer.Data["ShopCards"].AsArray().FirstOrDefault(s => s["cardSaleID"].ToString() == c.Arg("itemId") || s["cardID"].ToString() == c.Arg("itemId"));
                string cardId = card == null ? c.Arg("itemId") : card["cardID"].ToString();
                if (card != null && I(card["leftPurchaseCount"]) - I(Obj(c.me.Game, "CardPurchases")[cardId]) < num)
                {
                    throw PlayFabServer.Error("InvalidParams", "No more of that card on sale today");
                }
                PlayFabServer.Charge(c.me, "SC", int.Parse(c.Arg("price")));
                Obj(c.me.Game, "CardPurchases")[cardId] = I(Obj(c.me.Game, "CardPurchases")[cardId]) + num;
                return GrantAll(c.me, new[] { new KeyValuePair<string, int>("SC", 0), new KeyValuePair<string, int>(cardId, num) });
            });
            Register("purchaseEnergy", c => { PlayFabServer.Charge(c.me, "HC", I(PlayFabServer.Data["EnergyPriceHC"])); return null; });
            Register("consumeTicket", c =>
            {
                ServerItem ticket = c.me.Inventory.FirstOrDefault(i => i.ItemId.StartsWith("Ticket"));
                if (ticket != null)
                {
                    PlayFabServer.Consume(c.me, ticket.ItemInstanceId, 1);
                }
                return null;
            });
            Register("finishIAPPurchase", c =>
            {
                c.me.Statistics["PurchaseCount"] = Stat(c.me, "PurchaseCount") + 1;
                c.me.Statistics["PurchaseRevenue"] = Stat(c.me, "PurchaseRevenue") + int.Parse(c.Arg("revenue"));
                Arr(c.me.Game, "FinishedActivities").Add(c.Arg("activity_id"));
                return null;
            });
            Register("dobbleLevelUp", c => LevelUp(c.me, c.Arg("dobbleId"), "Dobbles", "DobbleCard_"));
            Register("powerLevelUp", c => LevelUp(c.me, c.Arg("dobbleId"), "Powers", "PowerCard_"));

            // Duels
            Register("pVPBotMatch", c =>
            {
                int duelPoint = Stat(c.me, "DuelPoint");
                JsonNode bot = PlayFabServer.Data["Bots"].AsArray().OrderBy(b => Math.Abs(I(b["DuelPoint"]) - duelPoint)).First();
                return new JsonObject { ["bot"] = bot.DeepClone() };
            });
            Register("beginPVPBattle", c =>
            {
                PlayerRecord rival = PlayFabServer.Find(c.Arg("rival_id"));
                string key = Guid.NewGuid().ToString("N");
                var battle = new JsonObject
                {
                    ["Key"] = key, ["GameId"] = c.Arg("game_type"), ["BattleType"] = int.Parse(c.Arg("battle_type")),
                    ["AttackerId"] = c.me.PlayFabId, ["AttackerName"] = Nick(c.me) ?? c.me.DisplayName ?? string.Empty, ["AttackerLevel"] = Stat(c.me, "Level"),
                    ["AttackerScore"] = int.Parse(c.Arg("score")), ["AttackerDobbles"] = c.Json("dobbles"), ["AttackerPowers"] = c.Json("powers"),
                    ["AttackerDuelPoint"] = Stat(c.me, "DuelPoint"), ["AttackerDuelPointVersion"] = 0,
                    ["DefenderId"] = rival.PlayFabId, ["DefenderName"] = Nick(rival) ?? rival.DisplayName ?? string.Empty, ["DefenderLevel"] = Stat(rival, "Level"),
                    ["DefenderScore"] = null, ["DefenderDuelPoint"] = Stat(rival, "DuelPoint"), ["DefenderDuelPointVersion"] = 0,
                    ["StartTimestamp"] = PlayFabServer.Now.ToString(), ["EndTimestamp"] = "0",
                };
                Obj(c.me.Game, "PVPBattles")[key] = battle;
                Obj(rival.Game, "PVPBattles")[key] = battle.DeepClone();
                return new JsonObject { ["battle"] = battle.DeepClone(), ["rivalNotificationId"] = string.Empty };
            });
            Register("endPVPBattle", c =>
            {
                JsonObject battle = Obj(c.me.Game, "PVPBattles")[c.Arg("battle_key")] as JsonObject;
                if (battle == null || battle["DefenderId"].ToString() != c.me.PlayFabId || battle["DefenderScore"] != null)
                {
                    throw PlayFabServer.Error("InvalidParams", "No open duel " + c.Arg("battle_key") + " to answer");
                }
                PlayerRecord attacker = PlayFabServer.Find(battle["AttackerId"].ToString());
                battle["DefenderScore"] = int.Parse(c.Arg("score"));
                battle["DefenderDobbles"] = c.Json("dobbles");
                battle["DefenderPowers"] = c.Json("powers");
                battle["EndTimestamp"] = PlayFabServer.Now.ToString();
                int attackerScore = I(battle["AttackerScore"]), defenderScore = I(battle["DefenderScore"]);
                string winner = attackerScore == defenderScore ? string.Empty : attackerScore > defenderScore ? attacker.PlayFabId : c.me.PlayFabId;
                Obj(attacker.Game, "PVPBattles")[c.Arg("battle_key")] = battle.DeepClone();
                DuelResult(attacker, winner);
                JsonObject mail = DuelResult(c.me, winner);
                return new JsonObject { ["mail"] = mail, ["playerDuelPoint"] = Stat(c.me, "DuelPoint"), ["winnerId"] = winner, ["rivalNotificationId"] = string.Empty };
            });
            Register("endPVPBotBattle", c =>
            {
                JsonObject battle = c.Json("battleInfo").AsObject();
                int mine = I(battle["AttackerId"].ToString() == c.me.PlayFabId ? battle["AttackerScore"] : battle["DefenderScore"]);
                int theirs = I(battle["AttackerId"].ToString() == c.me.PlayFabId ? battle["DefenderScore"] : battle["AttackerScore"]);
                string winner = mine == theirs ? string.Empty : mine > theirs ? c.me.PlayFabId : "bot";
                battle["EndTimestamp"] = PlayFabServer.Now.ToString();
                Obj(c.me.Game, "PVPBattles")[battle["Key"].ToString()] = battle;
                JsonObject mail = DuelResult(c.me, winner);
                return new JsonObject { ["mail"] = mail, ["playerDuelPoint"] = Stat(c.me, "DuelPoint"), ["winnerId"] = winner };
            });
            Register("endPVPTutorialBattle", c => new JsonObject
            {
                ["mail"] = SendMail(c.me, (int)MailKind.DuelReward, "system", "LOC_DUEL_REWARD", Counts(Rewards("PVPTutorial"))), ["playerDuelPoint"] = Stat(c.me, "DuelPoint"),
            });
            Register("updateRegularData", c =>
            {
                JsonObject battles = Obj(c.me.Game, "PVPBattles");
                var open = new JsonObject();
                var done = new JsonObject();
                foreach (var pair in battles)
                {
                    (pair.Value["EndTimestamp"].ToString() == "0" ? open : done)[pair.Key] = pair.Value.DeepClone();
                }
                return new JsonObject { ["battleInfos"] = open, ["battleRecords"] = done };
            });
            Register("getDuelPointLadder", c =>
            {
                int start = Math.Max(1, int.Parse(c.Arg("startRank"))), count = int.Parse(c.Arg("count"));
                return new JsonObject { ["infos"] = new JsonArray(Ladder().Skip(start - 1).Take(count).Select(e => (JsonNode)e).ToArray()) };
            });
            Register("getMMRLadder", c =>
            {
                int start = Math.Max(1, int.Parse(c.Arg("startRank"))), count = int.Parse(c.Arg("count"));
                return new JsonObject { ["infos"] = new JsonArray(Ladder("MMR").Skip(start - 1).Take(count).Select(e => (JsonNode)e).ToArray()) };
            });
            Register("getCharacterRank", c => new JsonObject { ["info"] = Ladder().First(e => e["PlayFabId"].ToString() == c.me.PlayFabId) });
        }

        static JsonObject Mails(PlayerRecord p, Func<JsonNode, bool> kind)
        {
            var mails = new JsonObject();
            foreach (var pair in Obj(p.Game, "Mails").Where(m => kind(m.Value)))
            {
                mails[pair.Key] = pair.Value.DeepClone();
            }
            return mails;
        }

        // Up to two free boxes: one comes back each cooldown after the last was opened.
        static JsonObject FreeBoxes(PlayerRecord p)
        {
            long cooldown = L(PlayFabServer.Data["FreeBoxCooldownSeconds"]) * 1000;
            long next = L(Obj(p.Game, "FreeBoxes")["next"]);
            long now = PlayFabServer.Now;
            int available = next <= now - cooldown ? 2 : next <= now ? 1 : 0;
            long twoAt = Math.Max(next, now - cooldown) + cooldown;
            return new JsonObject
            {
                ["freeBoxAvailableNum"] = available,
                ["freeBoxRemainingSeconds"] = available > 0 ? 0 : (int)((next - now) / 1000),
                ["twoFreeBoxAvailableTimeStampMilliseconds"] = Math.Max(twoAt, now),
            };
        }

        // Raises a dobble's or power's level for its gold and cards, rewarding gems (the LevelUp table by current level).
        static JsonObject LevelUp(PlayerRecord p, string id, string kind, string cardPrefix)
        {
            JsonNode owned = p.Game[kind] == null ? null : p.Game[kind][id];
            if (owned == null)
            {
                throw PlayFabServer.Error("InvalidParams", "The player has no " + id);
            }
            int level = I(owned["level"]);
            JsonArray gold = PlayFabServer.Data["LevelUp"]["Gold"].AsArray(), cards = PlayFabServer.Data["LevelUp"]["Cards"].AsArray();
            if (level > gold.Count)
            {
                throw PlayFabServer.Error("InvalidParams", id + " is at its highest level");
            }
            string cardId = cardPrefix + id.Substring(id.IndexOf('_') + 1);
            ServerItem stack = p.Inventory.FirstOrDefault(i => i.ItemId == cardId);
            if (stack == null || stack.RemainingUses < I(cards[level - 1]))
            {
                throw PlayFabServer.Error("InsufficientFunds", "Not enough " + cardId + " cards");
            }
            PlayFabServer.Charge(p, "SC", I(gold[level - 1]));
            owned["level"] = level + 1;
            JsonObject answer = GrantAll(p, new[] { new KeyValuePair<string, int>("SC", 0), new KeyValuePair<string, int>("HC", I(PlayFabServer.Data["LevelUp"]["Gems"][level - 1])), new KeyValuePair<string, int>(id, 0), new KeyValuePair<string, int>(cardId, -I(cards[level - 1])) });
            return answer;
        }

        // Moves the player's duel points by the result and mails the reward.
        static JsonObject DuelResult(PlayerRecord p, string winner)
        {
            string result = winner == string.Empty ? "PVPDraw" : winner == p.PlayFabId ? "PVPWin" : "PVPLose";
            int points = I(PlayFabServer.Data["DuelPoints"][result]);
            p.Statistics["DuelPoint"] = Math.Max(0, Stat(p, "DuelPoint") + points);
            p.Statistics["BestDuelPoint"] = Math.Max(Stat(p, "BestDuelPoint"), Stat(p, "DuelPoint"));
            if (result == "PVPWin")
            {
                p.Statistics["PVPWin"] = Stat(p, "PVPWin") + 1;
            }
            p.Statistics["WinStreak"] = result == "PVPWin" ? Stat(p, "WinStreak") + 1 : 0;
            return SendMail(p, (int)MailKind.PVPResult, "system", "LOC_DUEL_RESULT", Counts(Rewards(result)));
        }

        // Leaderboard of a statistic (duel points unless named): [{PlayFabId, DisplayName, StatValue, Position}], best first.
        static List<JsonObject> Ladder(string stat = "DuelPoint")
        {
            return PlayFabServer.State.Players.Values.OrderByDescending(p => Stat(p, stat)).ThenBy(p => p.PlayFabId)
                .Select((p, i) => new JsonObject { ["PlayFabId"] = p.PlayFabId, ["DisplayName"] = p.DisplayName, ["StatValue"] = Stat(p, stat), ["Position"] = i })
                .ToList();
        }
    }
}
