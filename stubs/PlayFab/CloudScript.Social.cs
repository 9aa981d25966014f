// Stands in for the game's CloudScript: friends, friend gifts, Facebook invitations and social-link rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace PlayFab.Internal
{
    internal static partial class CloudScript
    {
        static void RegisterSocial()
        {
            Register("addFriendRequest", c =>
            {
                PlayerRecord target = PlayFabServer.FindBy(o => o.PlayFabId == c.Arg("TargetPlayFabId"));
                int max = I(PlayFabServer.Data["MaxFriends"]);
                if (target == null) throw PlayFabServer.Error("PlayerNotExist", "No such player");
                if (target == c.me) throw PlayFabServer.Error("SentRequsetFriendToOwn", "A player cannot befriend itself");
                if (c.me.Friends.Contains(target.PlayFabId)) throw PlayFabServer.Error("SendRequestFriendAlreadyExit", "Already friends");
                if (Obj(target.Game, "Mails").Any(m => I(m.Value["emailType"]) == (int)MailKind.FriendRequest && m.Value["sender"].ToString() == c.me.PlayFabId && !(bool)m.Value["picked"]))
                    throw PlayFabServer.Error("AlreadyRequestMakeFriend", "A request is already waiting");
                if (c.me.Friends.Count >= max) throw PlayFabServer.Error("FriendListIsFull", "Your friend list is full");
                if (target.Friends.Count >= max) throw PlayFabServer.Error("ThisPlayerFriendIsFull", "That player's friend list is full");
                JsonObject request = SendMail(target, (int)MailKind.FriendRequest, c.me.PlayFabId, Nick(c.me) ?? c.me.DisplayName ?? string.Empty, new KeyValuePair<string, int>[0]);
                Obj(target.Game, "Mails")[request["uniqueKey"].ToString()]["content"] = new JsonObject { ["RequestPlayFabId"] = c.me.PlayFabId }.ToJsonString();
                return null;
            });
            Register("confirmMakeFriend", c =>
            {
                string from = c.Arg("RequestPlayFabId");
                var requests = Obj(c.me.Game, "Mails").Where(m => I(m.Value["emailType"]) == (int)MailKind.FriendRequest && m.Value["sender"].ToString() == from).Select(m => m.Key).ToList();
                if (requests.Count == 0) throw PlayFabServer.Error("PlayerNotExist", "No friend request from that player");
                if (c.Arg("Agree") == "true")
                {
                    PlayerRecord requester = PlayFabServer.Find(from);
                    int max = I(PlayFabServer.Data["MaxFriends"]);
                    if (c.me.Friends.Count >= max) throw PlayFabServer.Error("FriendListIsFull", "Your friend list is full");
                    if (requester.Friends.Count >= max) throw PlayFabServer.Error("ThisPlayerFriendIsFull", "That player's friend list is full");
                    if (!c.me.Friends.Contains(from)) c.me.Friends.Add(from);
                    if (!requester.Friends.Contains(c.me.PlayFabId)) requester.Friends.Add(c.me.PlayFabId);
                }
                foreach (string key in requests)
                {
                    Obj(c.me.Game, "Mails").Remove(key);
                }
                return null;
            });
            Register("removeFriend", c =>
            {
                string id = c.Arg("TargetPlayFabId");
                if (!c.me.Friends.Remove(id)) throw PlayFabServer.Error("PlayerNotExist", "That player is not a friend");
                PlayFabServer.Find(id).Friends.Remove(c.me.PlayFabId);
                return null;
            });
            Register("getRandomActivePlayers", c =>
            {
                var players = PlayFabServer.State.Players.Values.Where(p => p != c.me && !c.me.Friends.Contains(p.PlayFabId))
                    .OrderBy(p => Guid.NewGuid()).Take(int.Parse(c.Arg("RecommendCount")));
                return new JsonObject { ["players"] = new JsonArray(players.Select(p => (JsonNode)Simplified(p)).ToArray()) };
            });
            Register("getFriendGiftRecord", c => GiftRecord(c.me));
            Register("sendGiftToFriend", c =>
            {
                string id = c.Arg("TargetPlayFabId");
                if (!c.me.Friends.Contains(id)) throw PlayFabServer.Error("PlayerNotExist", "That player is not a friend");
                JsonObject send = Today(Obj(Obj(c.me.Game, "Gifts"), "send"));
                JsonObject record = Today(Obj(Obj(Obj(c.me.Game, "Gifts"), "sendRecords"), id));
                if (I(record["count"]) > 0) throw PlayFabServer.Error("DuplicatedGift", "A gift was already sent to that friend today");
                if (I(send["count"]) >= I(PlayFabServer.Data["MaxGiftSend"])) throw PlayFabServer.Error("MaxGiftSendNum", "No more gifts to send today");
                foreach (JsonObject counter in new[] { send, record })
                {
                    counter["count"] = I(counter["count"]) + 1;
                    counter["lasttimestamp"] = PlayFabServer.Now;
                }
                SendMail(PlayFabServer.Find(id), (int)MailKind.FriendGift, c.me.PlayFabId, Nick(c.me) ?? c.me.DisplayName ?? string.Empty, Counts(Rewards("FriendGift")));
                return GiftRecord(c.me);
            });
            Register("receiveGiftFromFriend", c =>
            {
                string token = c.Arg("email_tokens");
                var gift = Obj(c.me.Game, "Mails").FirstOrDefault(m => I(m.Value["emailType"]) == (int)MailKind.FriendGift && (m.Key == token || m.Value["sender"].ToString() == token) && !(bool)m.Value["picked"]);
                if (gift.Key == null) throw PlayFabServer.Error("DuplicatedGift", "No unopened gift from that friend");
                JsonObject receive = Today(Obj(Obj(c.me.Game, "Gifts"), "receive"));
                if (I(receive["count"]) >= I(PlayFabServer.Data["MaxGiftReceive"])) throw PlayFabServer.Error("MaxGiftReceiveNum", "No more gifts to open today");
                receive["count"] = I(receive["count"]) + 1;
                receive["lasttimestamp"] = PlayFabServer.Now;
                PickMails(c.me, new[] { gift.Key });
                return GiftRecord(c.me);
            });
            Register("facebookAcceptFriendInvitation", c =>
            {
                PlayerRecord sender = PlayFabServer.FindBy(o => o.FacebookId == c.Arg("sender") || o.PlayFabId == c.Arg("sender"));
                if (sender == null) throw PlayFabServer.Error("AccountNotFound", "The inviting player has no account");
                JsonArray invites = Arr(sender.Game, "FacebookInvites");
                if (!invites.Any(i => i["facebookId"].ToString() == c.Arg("facebookId")))
                {
                    invites.Add(new JsonObject { ["facebookId"] = c.Arg("facebookId"), ["gotReward"] = false });
                }
                return null;
            });
            Register("facebookGetInvitationReward", c =>
            {
                var rewards = new List<KeyValuePair<string, int>>();
                JsonArray invites = Arr(c.me.Game, "FacebookInvites");
                // an invited friend brings the reward once they reach level 3
                foreach (JsonNode invite in invites.Where(i => !(bool)i["gotReward"] && PlayFabServer.FindBy(o => o.FacebookId == i["facebookId"].ToString() && Stat(o, "Level") >= 3) != null))
                {
                    invite["gotReward"] = true;
                    rewards.AddRange(Counts(Rewards("FacebookInvite")));
                }
                JsonObject answer = GrantAll(c.me, rewards);
                answer["rewardItems"] = ItemList(rewards);
                answer["records"] = invites.DeepClone();
                return answer;
            });
            Register("getSocialReward", c =>
            {
                string social = c.Arg("reward_type");
                JsonObject got = Obj(c.me.Game, "SocialRewards");
                JsonObject reward = PlayFabServer.Data["Rewards"]["Social"][social] as JsonObject;
                if (reward == null || got[social] != null) throw PlayFabServer.Error("InvalidParams", "No reward for linking " + social);
                got[social] = true;
                return new JsonObject { ["mail"] = SendMail(c.me, (int)MailKind.Reward, "system", "LOC_SOCIAL_REWARD " + social, Counts((JsonObject)reward.DeepClone())) };
            });
            Register("getNordadexReward", c =>
            {
                JsonObject got = Obj(c.me.Game, "SocialRewards");
                if (got["Nordadex"] != null || c.me.CustomId == null) throw PlayFabServer.Error("InvalidParams", "No Nordadex reward to give");
                got["Nordadex"] = true;
                return GrantAll(c.me, Counts(Rewards("Nordadex")));
            });
            Register("socialFollowGetStatuses", c => new JsonObject { ["statuses"] = FollowStatuses(c.me) });
            Register("socialFollowGetReward", c =>
            {
                string social = c.Arg("reward_type");
                JsonObject followed = Obj(c.me.Game, "SocialFollow");
                if (!PlayFabServer.Data["SocialFollow"].AsArray().Any(s => s.ToString() == social) || followed[social] != null)
                    throw PlayFabServer.Error("InvalidParams", "No follow reward for " + social);
                followed[social] = true;
                JsonObject answer = GrantAll(c.me, Counts(Rewards("SocialFollow")));
                answer["statuses"] = FollowStatuses(c.me);
                return answer;
            });
        }

        // A daily counter {count, lasttimestamp}, emptied when its last use was on an earlier day.
        static JsonObject Today(JsonObject counter)
        {
            if (DayStart(L(counter["lasttimestamp"])) != DayStart(PlayFabServer.Now))
            {
                counter["count"] = 0;
            }
            return counter;
        }

        static JsonObject GiftRecord(PlayerRecord p)
        {
            JsonObject gifts = Obj(p.Game, "Gifts");
            return new JsonObject
            {
                ["sendInfo"] = Today(Obj(gifts, "send")).DeepClone(),
                ["receiveInfo"] = Today(Obj(gifts, "receive")).DeepClone(),
                ["sendRecords"] = new JsonObject(Obj(gifts, "sendRecords").Select(r => KeyValuePair.Create(r.Key, Today((JsonObject)r.Value).DeepClone()))),
            };
        }

        static JsonObject FollowStatuses(PlayerRecord p)
        {
            var statuses = new JsonObject();
            foreach (JsonNode social in PlayFabServer.Data["SocialFollow"].AsArray())
            {
                statuses[social.ToString()] = Obj(p.Game, "SocialFollow")[social.ToString()] != null;
            }
            return statuses;
        }
    }
}
