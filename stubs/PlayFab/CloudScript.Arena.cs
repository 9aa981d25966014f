// Stands in for the game's CloudScript: the AI PVP arena. It picks an opponent among the other players it holds
// (creating one from the arena's data when there is none), hands out their loadout and recorded play, stores
// results, and keeps the star box, the battle-box slots, level-up and key rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace PlayFab.Internal
{
    internal static partial class CloudScript
    {
        // The arena's data, as the client's PVPArena, PVPArenaBox, PVPSkipCost and PVPBattleBox files hold it.
        static readonly int[] ArenaMinDuelPoint = { 0, 300, 700, 1200, 1800, 2500 };
        static readonly int[] ArenaCooldownMinutes = { 60, 60, 120, 120, 180, 180 };
        static readonly string[] StarBoxIds = { "Bx_Arena_Gold" };
        static readonly int[] StarBoxStars = { 3 };
        static readonly int[] SkipCosts = { 20, 50, 100, 200 };
        static readonly string[] BattleBoxIds = { "Bx_Battle_Small", "Bx_Battle_Big", "Bx_Battle_Giant" };
        static readonly int[] BattleBoxMinutes = { 60, 180, 480 };
        static readonly string[] RivalNames = { "Spotty", "Matcher", "Quickeye", "Sharpeye", "Lucky" };
        static readonly int[] DefenderWinCap = { 5, 6, 7, 7, 7, 7 };
        static readonly int[] DefenderLossCap = { 3, 4, 5, 5, 5, 5 };
        const int BattleBoxSlots = 4;
        const int HistoryMax = 15;

        static void RegisterArena()
        {
            Register("getAiPVPBattleResult", c =>
            {
                JsonObject arena = Arena(c.me);
                return new JsonObject
                {
                    ["userData"] = new JsonObject
                    {
                        ["duelPoint"] = Stat(c.me, "DuelPoint"), ["experience"] = Stat(c.me, "Experience"),
                        ["gold"] = PlayFabServer.Balance(c.me, "SC"), ["pvpStar"] = Stat(c.me, "DobbleStar"),
                    },
                    ["boxStatus"] = StarBox(c.me),
                    ["attacks"] = Copy(Obj(arena, "attacks")),
                    ["defenses"] = Copy(Obj(arena, "defenses")),
                    ["battleBoxes"] = BattleBoxes(c.me),
                    ["battleBoxRecord"] = I(arena["battleBoxRecord"]),
                };
            });

            // battling_players names the opponents to pass over; naming the one still waiting is a skip, paid in gold.
            Register("aiPVPMatch", c =>
            {
                JsonObject arena = Arena(c.me);
                HashSet<string> pass = new HashSet<string>(c.Json("battling_players").AsArray().Select(id => id.ToString()));
                string waiting = arena["opponent"] == null ? null : arena["opponent"].ToString();
                if (waiting != null && !pass.Contains(waiting))
                {
                    return new JsonObject { ["opponentId"] = waiting, ["skipCount"] = Stat(c.me, "SkippedPlayerCount") };
                }
                var answer = new JsonObject();
                if (waiting != null)
                {
                    int skips = Stat(c.me, "SkippedPlayerCount") + 1;
                    PlayFabServer.Charge(c.me, "SC", SkipCosts[Math.Min(skips, SkipCosts.Length) - 1]);
                    c.me.Statistics["SkippedPlayerCount"] = skips;
                    answer["skipCount"] = skips;
                    answer["gold"] = PlayFabServer.Balance(c.me, "SC");
                }
                int duelPoint = Stat(c.me, "DuelPoint");
                PlayerRecord rival = PlayFabServer.State.Players.Values.Where(p => p != c.me && !pass.Contains(p.PlayFabId))
                    .OrderBy(p => Math.Abs(Stat(p, "DuelPoint") - duelPoint)).FirstOrDefault() ?? NewRival(c.me);
                arena["opponent"] = rival.PlayFabId;
                answer["opponentId"] = rival.PlayFabId;
                return answer;
            });

            Register("aiPVPGetAiInfo", c =>
            {
                PlayerRecord p = PlayFabServer.Find(c.Arg("playfabId"));
                JsonObject arena = Arena(p);
                return new JsonObject { ["player"] = ArenaPlayer(p), ["ai"] = Copy(arena["ai"]) ?? new JsonObject { ["comboChoiceRate"] = 0, ["dobbleAiPara"] = 0 } };
            });

            Register("aiPVPStartBattle", c => { Arena(c.me)["battleStart"] = PlayFabServer.Now; return null; });

            // The client settles the match; the server stores it for both players and pays what it names. The defender's
            // duel points it settles itself (the client names none) from the defender's duel points the client uploaded: its
            // arena's cap won or lost (a tie on scores goes to the higher duel points), as the result dialog shows.
            Register("aiPVPUploadBattleResult", c =>
            {
                JsonObject arena = Arena(c.me);
                JsonObject attacker = c.Json("player_info").AsObject();
                JsonObject defender = c.Json("opponent_info").AsObject();
                JsonObject ai = c.Json("opponent_ai").AsObject();
                JsonObject played = c.Json("player_game_info").AsObject();
                PlayerRecord rival = PlayFabServer.Find(defender["playerId"].ToString());
                JsonObject playerReward = c.Json("playerReward").AsObject();
                JsonObject opponentReward = c.Json("opponentReward").AsObject();
                int defended = I(defender["score"]).CompareTo(I(attacker["score"]));
                if (defended == 0)
                {
                    defended = I(defender["duelPoint"]).CompareTo(I(attacker["duelPoint"]));
                }
                int cap = (defended > 0 ? DefenderWinCap : DefenderLossCap)[ArenaOf(I(defender["duelPoint"])) - 1];
                opponentReward["DuelPoint"] = defended > 0 ? cap : defended < 0 ? -Math.Min(cap, I(defender["duelPoint"])) : 0;
                ArenaPay(c.me, playerReward);
                if (rival != c.me)
                {
                    ArenaPay(rival, opponentReward);
                }
                var record = new JsonObject
                {
                    ["time"] = PlayFabServer.Now, ["modeId"] = c.Arg("mode_id"), ["themeId"] = c.Arg("theme_id"), ["symbolId"] = string.Empty,
                    ["battleType"] = c.Arg("battle_type"), ["attacker"] = attacker, ["defender"] = defender,
                    ["defenderAi"] = new JsonObject { ["comboChoiceRate"] = Copy(ai["avgComboChoiceRate"]), ["dobbleAiPara"] = Copy(ai["dobbleAiPara"]) },
                    ["rewards"] = Copy(playerReward),
                };
                History(Obj(arena, "attacks"), record);
                JsonObject defense = (JsonObject)record.DeepClone();
                defense["rewards"] = Copy(opponentReward);
                History(Obj(Arena(rival), "defenses"), defense);
                arena["ai"] = new JsonObject { ["comboChoiceRate"] = Copy(played["comboChoiceRate"]), ["dobbleAiPara"] = Copy(played["dobbleAiPara"]) };
                arena.Remove("opponent");
                c.me.Statistics["SkippedPlayerCount"] = 0;
                if (I(attacker["score"]) > I(defender["score"]))
                {
                    c.me.Statistics["PVPWin"] = Stat(c.me, "PVPWin") + 1;
                    EarnBattleBox(c.me);
                }
                return new JsonObject { ["battleBoxRecord"] = I(arena["battleBoxRecord"]), ["battleBoxes"] = BattleBoxes(c.me) };
            });

            Register("aiPVPOpenArenaBox", c =>
            {
                JsonObject box = Obj(Arena(c.me), "starBox");
                int n = I(box["box_num"]) % StarBoxIds.Length;
                if (c.Opt("isTutorial") != "true" && L(box["next_pick_time"]) > PlayFabServer.Now)
                {
                    throw PlayFabServer.Error("InvalidParams", "The star box is cooling down");
                }
                if (Stat(c.me, "DobbleStar") < StarBoxStars[n])
                {
                    throw PlayFabServer.Error("InsufficientFunds", "Not enough stars for the star box");
                }
                c.me.Statistics["DobbleStar"] = Stat(c.me, "DobbleStar") - StarBoxStars[n];
                box["box_num"] = I(box["box_num"]) + 1;
                if (I(box["box_num"]) % StarBoxIds.Length == 0)
                {
                    box["next_pick_time"] = PlayFabServer.Now + ArenaCooldownMinutes[ArenaOf(c.me) - 1] * 60000L;
                }
                JsonObject mail = SendMail(c.me, (int)MailKind.Reward, "system", StarBoxIds[n], ArenaBoxContents(ArenaOf(c.me), 2));
                return new JsonObject { ["star"] = Stat(c.me, "DobbleStar"), ["boxStatus"] = StarBox(c.me), ["mail"] = mail };
            });

            Register("setAiPVPDefenseSetting", c =>
            {
                Arena(c.me)["defense"] = new JsonObject { ["dobbles"] = c.Json("dobbles"), ["powers"] = c.Json("powers") };
                return Copy(Arena(c.me)["defense"]);
            });
            Register("getAiPVPDefenseSetting", c => Copy(Arena(c.me)["defense"]) ?? new JsonObject { ["dobbles"] = new JsonArray(), ["powers"] = new JsonArray() });

            Register("getPvpVideoReward", c =>
            {
                PlayFabServer.Grant(c.me, "SC", int.Parse(c.Arg("gold")));
                PlayFabServer.Grant(c.me, "Experience", int.Parse(c.Arg("experience")));
                return new JsonObject { ["currentGold"] = PlayFabServer.Balance(c.me, "SC"), ["currentExperience"] = Stat(c.me, "Experience") };
            });

            Register("getLevelUpReward", c =>
            {
                int level = Stat(c.me, "LevelRewardRecord") + 1;
                c.me.Statistics["LevelRewardRecord"] = level;
                var reward = new[] { new KeyValuePair<string, int>("SC", 100 * level), new KeyValuePair<string, int>("HC", 10) };
                return new JsonObject { ["level"] = level, ["mail"] = SendMail(c.me, (int)MailKind.Reward, "system", "LOC_LEVEL_UP_REWARD", reward) };
            });

            Register("tutorialAddStar", c => { PlayFabServer.Grant(c.me, "DobbleStar", int.Parse(c.Arg("star"))); return new JsonObject { ["star"] = Stat(c.me, "DobbleStar") }; });

            // Battle-box slots: unlock one (its time starts), speed one up, open one (gems pay for the time left).
            Register("openBattleBox", c =>
            {
                JsonObject slot = BattleBoxSlot(c.me, c.Arg("slot"));
                if (Obj(Arena(c.me), "battleBoxes").Any(s => s.Value != null && (bool)s.Value["isOpenning"]))
                {
                    throw PlayFabServer.Error("InvalidParams", "Another battle box is being unlocked");
                }
                slot["isOpenning"] = true;
                slot["openTime"] = PlayFabServer.Now + BattleBoxMinutes[I(slot["boxIndex"]) % BattleBoxIds.Length] * 60000L;
                return new JsonObject { ["battleBoxes"] = BattleBoxes(c.me) };
            });
            Register("accelerateBattleBox", c =>
            {
                JsonObject slot = BattleBoxSlot(c.me, c.Arg("slot"));
                slot["openTime"] = L(slot["openTime"]) - long.Parse(c.Arg("time"));
                return new JsonObject { ["battleBoxes"] = BattleBoxes(c.me) };
            });
            Register("getBattleBoxReward", c =>
            {
                JsonObject slot = BattleBoxSlot(c.me, c.Arg("slot"));
                int gem = int.Parse(c.Arg("gem"));
                if ((!(bool)slot["isOpenning"] || L(slot["openTime"]) > PlayFabServer.Now) && gem <= 0)
                {
                    throw PlayFabServer.Error("InvalidParams", "The battle box is still locked");
                }
                PlayFabServer.Charge(c.me, "HC", Math.Max(0, gem));
                int index = I(slot["boxIndex"]);
                Obj(Arena(c.me), "battleBoxes").Remove(c.Arg("slot"));
                JsonObject mail = SendMail(c.me, (int)MailKind.Reward, "system", BattleBoxIds[index % BattleBoxIds.Length], ArenaBoxContents(I(slot["arenaID"]), 1 + index % BattleBoxIds.Length));
                return new JsonObject { ["battleBoxes"] = BattleBoxes(c.me), ["mail"] = mail, ["gem"] = Math.Max(0, gem) };
            });

            // Key rewards: the client opens its key box and names what it won.
            Register("getKeyBoxReward", c => GrantAll(c.me, c.Json("playerReward").AsArray().Select(r => new KeyValuePair<string, int>(r["id"].ToString(), I(r["count"])))));
            Register("buyKeyReward", c => { PlayFabServer.Charge(c.me, "HC", int.Parse(c.Arg("gem"))); return new JsonObject { ["gem"] = PlayFabServer.Balance(c.me, "HC") }; });
            Register("uploadKeyTutorialStatus", c => { Arena(c.me)["keyTutorial"] = c.Arg("isFinished") == "true"; return null; });

            Register("getServerTime", c => new JsonObject { ["serverTime"] = PlayFabServer.Now });
            Register("updateUsername", c =>
            {
                string name = c.Arg("username");
                if (name.Length < 3 || name.Length > 20)
                {
                    throw PlayFabServer.Error("InvalidParams", "A username has 3 to 20 characters");
                }
                if (PlayFabServer.State.Players.Values.Any(p => p != c.me && p.Username == name))
                {
                    throw PlayFabServer.Error("UsernameNotAvailable", "Username not available");
                }
                c.me.Username = name;
                return null;
            });
        }

        static JsonObject Arena(PlayerRecord p)
        {
            return Obj(p.Game, "Arena");
        }

        static int ArenaOf(PlayerRecord p)
        {
            return ArenaOf(Stat(p, "DuelPoint"));
        }

        static int ArenaOf(int duelPoint)
        {
            int arena = 1;
            while (arena < ArenaMinDuelPoint.Length && duelPoint >= ArenaMinDuelPoint[arena])
            {
                arena++;
            }
            return arena;
        }

        // A player as the arena shows it: the defense loadout, else the first dobble held.
        static JsonObject ArenaPlayer(PlayerRecord p)
        {
            JsonObject owned = (p.Game["Dobbles"] as JsonObject) ?? new JsonObject();
            JsonObject powers = (p.Game["Powers"] as JsonObject) ?? new JsonObject();
            JsonNode defense = Arena(p)["defense"];
            IEnumerable<string> dobbleIds = defense != null ? defense["dobbles"].AsArray().Select(d => d.ToString()) : owned.Select(d => d.Key).Take(1);
            IEnumerable<string> powerIds = defense != null ? defense["powers"].AsArray().Select(d => d.ToString()) : Enumerable.Empty<string>();
            string icon;
            p.UserData.TryGetValue("IconId", out icon);
            return new JsonObject
            {
                ["playerId"] = p.PlayFabId, ["name"] = Nick(p) ?? p.DisplayName ?? string.Empty, ["level"] = Math.Max(1, Stat(p, "Level")),
                ["duelPoint"] = Stat(p, "DuelPoint"), ["score"] = 0, ["icon"] = icon ?? string.Empty,
                ["dobbles"] = new JsonArray(dobbleIds.Select(id => (JsonNode)new JsonObject { [id] = new JsonObject { ["level"] = Math.Max(1, I(owned[id] == null ? null : owned[id]["level"])) } }).ToArray()),
                ["powers"] = new JsonArray(powerIds.Select(id => (JsonNode)new JsonObject { [id] = new JsonObject { ["level"] = Math.Max(1, I(powers[id] == null ? null : powers[id]["level"])) } }).ToArray()),
            };
        }

        // A rival made from the arena's data, at the player's duel points, when the server holds no other player.
        static PlayerRecord NewRival(PlayerRecord me)
        {
            var rival = new PlayerRecord();
            rival.PlayFabId = (++PlayFabServer.State.NextId * 7919L + 0x1A2B3C4D).ToString("X16");
            rival.DisplayName = RivalNames[PlayFabServer.State.NextId % RivalNames.Length];
            rival.UserData["NickName"] = rival.DisplayName;
            rival.Statistics["DuelPoint"] = Stat(me, "DuelPoint");
            rival.Statistics["Level"] = Math.Max(1, Stat(me, "Level"));
            PlayFabServer.Grant(rival, "Dobble_1", 1);
            PlayFabServer.State.Players[rival.PlayFabId] = rival;
            return rival;
        }

        static void ArenaPay(PlayerRecord p, JsonObject rewards)
        {
            foreach (var reward in Counts(rewards))
            {
                PlayFabServer.Grant(p, reward.Key, reward.Value);
            }
            p.Statistics["DuelPoint"] = Math.Max(0, Stat(p, "DuelPoint"));
            p.Statistics["BestDuelPoint"] = Math.Max(Stat(p, "BestDuelPoint"), Stat(p, "DuelPoint"));
        }

        static void History(JsonObject history, JsonObject record)
        {
            int next = history.Count == 0 ? 0 : history.Max(h => int.Parse(h.Key)) + 1;
            history[next.ToString()] = record;
            foreach (string old in history.Select(h => h.Key).OrderBy(int.Parse).Take(Math.Max(0, history.Count - HistoryMax)).ToList())
            {
                history.Remove(old);
            }
        }

        static JsonObject StarBox(PlayerRecord p)
        {
            JsonObject box = Obj(Arena(p), "starBox");
            int n = I(box["box_num"]) % StarBoxIds.Length;
            return new JsonObject
            {
                ["box_id"] = StarBoxIds[n], ["next_pick_time"] = L(box["next_pick_time"]), ["next_star"] = StarBoxStars[n],
                ["box_num"] = I(box["box_num"]), ["cooldown"] = L(box["next_pick_time"]) > PlayFabServer.Now,
            };
        }

        // A won match puts the next battle box in a free slot.
        static void EarnBattleBox(PlayerRecord p)
        {
            JsonObject arena = Arena(p);
            JsonObject slots = Obj(arena, "battleBoxes");
            for (int i = 1; i <= BattleBoxSlots; i++)
            {
                if (slots[i.ToString()] == null)
                {
                    int record = I(arena["battleBoxRecord"]) + 1;
                    arena["battleBoxRecord"] = record;
                    slots[i.ToString()] = new JsonObject { ["arenaID"] = ArenaOf(p), ["boxIndex"] = (record - 1) % BattleBoxIds.Length + 1, ["isOpenning"] = false, ["openTime"] = 0L };
                    return;
                }
            }
        }

        static JsonObject BattleBoxSlot(PlayerRecord p, string slot)
        {
            JsonObject box = Obj(Arena(p), "battleBoxes")[slot] as JsonObject;
            if (box == null)
            {
                throw PlayFabServer.Error("InvalidParams", "No battle box in slot " + slot);
            }
            return box;
        }

        static JsonObject BattleBoxes(PlayerRecord p)
        {
            JsonObject slots = Obj(Arena(p), "battleBoxes");
            var answer = new JsonObject();
            for (int i = 1; i <= BattleBoxSlots; i++)
            {
                answer[i.ToString()] = Copy(slots[i.ToString()]) ?? new JsonObject { ["arenaID"] = 0, ["boxIndex"] = -1, ["isOpenning"] = false, ["openTime"] = 0L };
            }
            return answer;
        }

        // An arena box holds gold and cards by the arena and the box's size.
        static List<KeyValuePair<string, int>> ArenaBoxContents(int arena, int size)
        {
            var rng = new Random();
            return new List<KeyValuePair<string, int>>
            {
                new KeyValuePair<string, int>("SC", 50 * arena * size),
                new KeyValuePair<string, int>("DobbleCard_" + rng.Next(1, 4), 2 * size),
                new KeyValuePair<string, int>("PowerCard_" + rng.Next(1, 3), size),
            };
        }
    }
}
