using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl
{
    // What the PlayFab implementations of the server API share: the pending result of a call, client calls,
    // CloudScript calls and PlayFab errors turned into the game's NetError.
    public abstract class PlayFabAPI<P, R> : INetGameAPI<P, R, NetError> where R : NetResult, new()
    {
        public AsyncResult<P, R, NetError> Execute(P param)
        {
            AsyncResult<P, R, NetError> async = new AsyncResult<P, R, NetError>();
            Run(param, async);
            return async;
        }

        protected abstract void Run(P param, AsyncResult<P, R, NetError> async);

        // Calls a PlayFab client API and reads its answer into the result.
        protected static void Client<T>(AsyncResult<P, R, NetError> async, Action<Action<T>, Action<PlayFabError>> call, Action<T, R> read)
        {
            call((T answer) =>
            {
                R result = new R();
                if (read != null)
                {
                    read(answer, result);
                }
                Finish(async, result);
            }, (PlayFabError e) =>
            {
                Fail(async, e.Error.ToString(), e.ErrorMessage);
            });
        }

        // Runs a CloudScript function and reads its JSON answer into the result.
        protected static void CloudScript(AsyncResult<P, R, NetError> async, string function, Dictionary<string, string> args, Action<JsonData, R> read)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            request.FunctionName = function;
            request.FunctionParameter = args ?? new Dictionary<string, string>();
            PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult answer) =>
            {
                NetworkManager.instance.curCloudScriptRevision = answer.Revision;
                if (answer.Error != null)
                {
                    Fail(async, answer.Error.Error, answer.Error.Message);
                    return;
                }
                R result = new R();
                if (read != null)
                {
                    read(JsonMapper.ToObject((string)answer.FunctionResult), result);
                }
                Finish(async, result);
            }, (PlayFabError e) =>
            {
                Fail(async, e.Error.ToString(), e.ErrorMessage);
            });
        }

        protected static void Finish(AsyncResult<P, R, NetError> async, R result)
        {
            async.result = result;
            async.error = null;
            async.finished = true;
        }

        protected static void Fail(AsyncResult<P, R, NetError> async, string error, string message)
        {
            ErrorCode code;
            if (!Enum.TryParse(error, out code))
            {
                code = ErrorCode.Unknown;
            }
            async.result = null;
            async.error = new NetError(error, message, "Error", 400, code);
            async.finished = true;
        }

        protected static List<ItemInfo> ItemList(JsonData list)
        {
            List<ItemInfo> items = new List<ItemInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                ItemInfo item = new ItemInfo();
                item.id = (string)list[i]["id"];
                item.count = (int)list[i]["count"];
                item.type = ItemTypeUtilty.GetType(item.id);
                item.name = item.type.ToString();
                items.Add(item);
            }
            return items;
        }

        protected static Dictionary<string, MailInfo> Mails(JsonData mails)
        {
            Dictionary<string, MailInfo> infos = new Dictionary<string, MailInfo>();
            foreach (string key in mails.Keys)
            {
                infos[key] = DataModelHelper.ToMailInfo(null, mails[key]);
            }
            return infos;
        }

        protected static bool Has(JsonData data, string key)
        {
            return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
        }

        protected static int? Number(JsonData data, string key)
        {
            return Has(data, key) ? (int)data[key] : (int?)null;
        }

        // Players as the server describes them: [{id, nickName, iconId, iconUrl, duelPoint, exp}].
        protected static List<SimplifiedPlayerInfo> Players(JsonData list)
        {
            List<SimplifiedPlayerInfo> players = new List<SimplifiedPlayerInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                SimplifiedPlayerInfo player = new SimplifiedPlayerInfo();
                player.id = (string)list[i]["id"];
                player.nickName = (string)list[i]["nickName"];
                player.iconId = (string)list[i]["iconId"];
                player.iconUrl = (string)list[i]["iconUrl"];
                player.duelPoint = (int)list[i]["duelPoint"];
                player.exp = (int)list[i]["exp"];
                players.Add(player);
            }
            return players;
        }

        protected static Dictionary<string, string> Args(params string[] pairs)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                args[pairs[i]] = pairs[i + 1];
            }
            return args;
        }
    }
}
