// Stands in for the game's CloudScript: the gold rush events (the title's GoldRush table): each player's status, the
// tasks that arena battles move on, task rewards and round boxes; the daily solo's ranking and rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace PlayFab.Internal
{
    internal static partial class CloudScript
    {
        static void RegisterEvents()
        {
            Register("goldRushEventGetStatus", c => new JsonObject { ["statuses"] = GoldRushStatuses(c.me) });
            Register("goldRushEventGetTaskReward", c =>
            {
                JsonNode ev = GoldRushEvent(c.Arg("eventId"));
                int round = int.Parse(c.Arg("round")), task = int.Parse(c.Arg("task"));
                JsonNode status = GoldRushStatus(c.me, c.Arg("eventId"), ev)["rounds"].AsArray().FirstOrDefault(r => I(r["round"]) == round);
                JsonNode taskStatus = status == null ? null : status["tasks"].AsArray().FirstOrDefault(t => I(t["task"]) == task);
                if (taskStatus == null || !(bool)taskStatus["finished"] || (bool)taskStatus["gotReward"])
                {
                    throw PlayFabServer.Error("InvalidParams", "That gold rush task has no reward to give");
                }
                taskStatus["gotReward"] = true;
                JsonObject answer = GrantAll(c.me, Counts((JsonObject)Copy(ev["Rounds"][round - 1]["Tasks"][task - 1]["Reward"])));
                answer["statuses"] = GoldRushStatuses(c.me);
                return answer;
            });
            Register("goldRushEventGetRoundReward", c =>
            {
                JsonNode ev = GoldRushEvent(c.Arg("eventId"));
                int round = int.Parse(c.Arg("round"));
                JsonObject status = GoldRushStatus(c.me, c.Arg("eventId"), ev);
                JsonNode roundStatus = status["rounds"].AsArray().FirstOrDefault(r => I(r["round"]) == round);
                if (roundStatus == null || !(bool)roundStatus["finished"] || (bool)roundStatus["gotReward"])
                {
                    throw PlayFabServer.Error("InvalidParams", "That gold rush round has no box to give");
                }
                roundStatus["gotReward"] = true;
                if (round < ev["Rounds"].AsArray().Count)
                {
                    status["currentRound"] = round + 1;
                }
                else
                {
                    status["finished"] = true;
                }
                string box = ev["Rounds"][round - 1]["Box"].ToString();
                JsonObject mail = SendMail(c.me, (int)MailKind.Reward, "system", "LOC_GOLDRUSH_ROUND_REWARD", Roll(box));
                return new JsonObject { ["mail"] = mail, ["statuses"] = GoldRushStatuses(c.me) };
            });

            // An arena battle uploaded also moves on the tasks of the current round of each gold rush on.
            Func<Call, JsonNode> upload = s_functions["aiPVPUploadBattleResult"];
            Register("aiPVPUploadBattleResult", c =>
            {
                JsonObject answer = (JsonObject)upload(c);
                GoldRushBattle(c);
                answer["goldRushStatus"] = GoldRushStatuses(c.me);
                return answer;
            });
        }

        // Daily solo: each player's best score in the time slot played (Game.DailySolo {slot, score}), ranked among the
        // players of that slot; a call naming another slot ends the last one: its players get their rank's reward by mail.
        static void RegisterDailySolo()
        {
            Register("refreshDailySoloInfo", c =>
            {
                string slot = c.Opt("solo_group_id");
                if (slot != null)
                {
                    CloseDailySolo(slot);
                }
                if (slot != null && c.Opt("score") != null)
                {
                    JsonObject solo = Obj(c.me.Game, "DailySolo");
                    solo["slot"] = slot;
                    solo["score"] = Math.Max(I(solo["score"]), int.Parse(c.Opt("score")));
                }
                List<PlayerRecord> board = DailySoloBoard(slot);
                var ranks = new JsonArray();
                foreach (JsonNode position in c.Json("ranks").AsArray())
                {
                    ranks.Add(DailySoloEntry(board, I(position)));
                }
                return new JsonObject { ["day"] = slot, ["ranks"] = ranks, ["user"] = DailySoloEntry(board, board.IndexOf(c.me)) };
            });
        }

        static List<PlayerRecord> DailySoloBoard(string slot)
        {
            return PlayFabServer.State.Players.Values.Where(p => p.Game["DailySolo"] != null && p.Game["DailySolo"]["slot"].ToString() == slot)
                .OrderByDescending(p => I(p.Game["DailySolo"]["score"])).ToList();
        }

        // A leaderboard entry {PlayFabId, DisplayName, StatValue, Position}, empty past the board's end.
        static JsonObject DailySoloEntry(List<PlayerRecord> board, int position)
        {
            if (position < 0 || position >= board.Count)
            {
                return new JsonObject();
            }
            PlayerRecord p = board[position];
            return new JsonObject { ["PlayFabId"] = p.PlayFabId, ["DisplayName"] = p.DisplayName ?? string.Empty, ["StatValue"] = I(p.Game["DailySolo"]["score"]), ["Position"] = position };
        }

        // A reward box comes opened: the mail holds its contents; the mail's content names the rank and the slot.
        static void CloseDailySolo(string slot)
        {
            foreach (string old in PlayFabServer.State.Players.Values.Where(p => p.Game["DailySolo"] != null).Select(p => p.Game["DailySolo"]["slot"].ToString()).Where(s => s != slot).Distinct().ToList())
            {
                List<PlayerRecord> board = DailySoloBoard(old);
                for (int i = 0; i < board.Count; i++)
                {
                    JsonNode reward = PlayFabServer.Data["Rewards"]["DailySolo"].AsArray().First(r => I(r["RankMax"]) >= i + 1);
                    var items = Counts((JsonObject)Copy(reward["Items"]))
                        .SelectMany(r => PlayFabServer.Data["DropTables"][r.Key] == null ? new[] { r } : Enumerable.Range(0, r.Value).SelectMany(n => Roll(r.Key)));
                    JsonObject mail = SendMail(board[i], (int)MailKind.DailySoloReward, "system", "LOC_DAILYSOLO_REWARD", items);
                    Obj(board[i].Game, "Mails")[mail["uniqueKey"].ToString()]["content"] = new JsonObject { ["RankIndex"] = (i + 1).ToString(), ["SoloID"] = old }.ToJsonString();
                    board[i].Game.Remove("DailySolo");
                }
            }
        }

        static IEnumerable<KeyValuePair<string, JsonNode>> GoldRushEvents()
        {
            long now = PlayFabServer.Now;
            return PlayFabServer.Data["GoldRush"].AsObject().Where(e =>
                DateTimeOffset.Parse(e.Value["Begin"].ToString()).ToUnixTimeMilliseconds() <= now && now < DateTimeOffset.Parse(e.Value["End"].ToString()).ToUnixTimeMilliseconds());
        }

        static JsonNode GoldRushEvent(string id)
        {
            JsonNode ev = GoldRushEvents().FirstOrDefault(e => e.Key == id).Value;
            if (ev == null)
            {
                throw PlayFabServer.Error("InvalidParams", "No gold rush " + id + " is on");
            }
            return ev;
        }

        // {id, currentRound, finished, rounds: [{round, finished, gotReward, tasks: [{round, task, progress, finished, gotReward}]}]}
        static JsonObject GoldRushStatus(PlayerRecord p, string id, JsonNode ev)
        {
            JsonObject all = Obj(p.Game, "GoldRush");
            if (all[id] == null)
            {
                var rounds = new JsonArray();
                JsonArray rows = ev["Rounds"].AsArray();
                for (int r = 1; r <= rows.Count; r++)
                {
                    var tasks = new JsonArray();
                    for (int t = 1; t <= rows[r - 1]["Tasks"].AsArray().Count; t++)
                    {
                        tasks.Add(new JsonObject { ["round"] = r, ["task"] = t, ["progress"] = 0, ["finished"] = false, ["gotReward"] = false });
                    }
                    rounds.Add(new JsonObject { ["round"] = r, ["finished"] = false, ["gotReward"] = false, ["tasks"] = tasks });
                }
                all[id] = new JsonObject { ["id"] = id, ["currentRound"] = 1, ["finished"] = false, ["rounds"] = rounds };
            }
            return (JsonObject)all[id];
        }

        static JsonObject GoldRushStatuses(PlayerRecord p)
        {
            var statuses = new JsonObject();
            foreach (var ev in GoldRushEvents())
            {
                statuses[ev.Key] = GoldRushStatus(p, ev.Key, ev.Value).DeepClone();
            }
            return statuses;
        }

        // A win counts for a task by its type: any win with enough tricks triggered (Para - 1), a win against a
        // defender playing the dobble Para, or wins in a row up to Para (a loss starts the row again).
        static void GoldRushBattle(Call c)
        {
            JsonObject attacker = c.Json("player_info").AsObject();
            JsonObject defender = c.Json("opponent_info").AsObject();
            bool win = I(attacker["score"]) > I(defender["score"]);
            int tricks = I(c.Json("player_game_info")["trickTriggerNum"]);
            foreach (var ev in GoldRushEvents())
            {
                JsonObject status = GoldRushStatus(c.me, ev.Key, ev.Value);
                if ((bool)status["finished"])
                {
                    continue;
                }
                int round = I(status["currentRound"]);
                JsonNode roundStatus = status["rounds"][round - 1];
                JsonArray defs = ev.Value["Rounds"][round - 1]["Tasks"].AsArray();
                foreach (JsonNode task in roundStatus["tasks"].AsArray().Where(t => !(bool)t["finished"]))
                {
                    JsonNode def = defs[I(task["task"]) - 1];
                    string para = def["Para"].ToString();
                    int progress = I(task["progress"]);
                    bool done;
                    switch (def["Type"].ToString())
                    {
                        case "WinArenaGranSlam":
                            progress = win ? progress + 1 : 0;
                            done = progress >= int.Parse(para);
                            break;
                        case "WinArenaVSDobble":
                            progress += win && defender["dobbles"].AsArray().Any(d => d.AsObject().ContainsKey(para)) ? 1 : 0;
                            done = progress >= I(def["Goal"]);
                            break;
                        default:
                            progress += win && tricks >= int.Parse(para) - 1 ? 1 : 0;
                            done = progress >= I(def["Goal"]);
                            break;
                    }
                    task["progress"] = progress;
                    task["finished"] = done;
                }
                roundStatus["finished"] = roundStatus["tasks"].AsArray().All(t => (bool)t["finished"]);
            }
        }
    }
}
