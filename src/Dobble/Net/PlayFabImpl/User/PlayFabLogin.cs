using System.Collections;
using System.Collections.Generic;
using LitJson;
using PlayFab.ClientModels;
using Dobble.Net.PlayFabImpl.Game;

namespace Dobble.Net.PlayFabImpl.User
{
    // A PlayFab sign-in answer as the game's LoginResult.
    public static class PlayFabLogin
    {
        public static void Read(PlayFab.ClientModels.LoginResult answer, Dobble.Net.LoginResult result)
        {
            GetPlayerCombinedInfoResultPayload payload = answer.InfoResultPayload;
            UserAccountInfo account = payload.AccountInfo;

            result.id = answer.PlayFabId;
            result.accessToken = answer.SessionTicket;
            result.accountInfo = new AccountInfo();
            result.accountInfo.userId = answer.PlayFabId;
            result.accountInfo.userName = account.Username ?? string.Empty;
            result.accountInfo.nickName = Value(payload.UserData, "NickName");
            result.accountInfo.deviceId = account.AndroidDeviceId ?? string.Empty;
            result.accountInfo.deviceName = account.AndroidDevice ?? string.Empty;
            result.accountInfo.playrealId = account.CustomId ?? string.Empty;
            result.accountInfo.facebookId = account.FacebookInfo == null ? string.Empty : account.FacebookInfo.FacebookId;
            result.accountInfo.facebookName = account.FacebookInfo == null ? string.Empty : account.FacebookInfo.FullName ?? string.Empty;
            result.accountInfo.inviterId = Value(payload.UserData, "InviterId");
            result.accountInfo.isNew = answer.NewlyCreated;
            result.accountInfo.initialized = payload.UserReadOnlyData.ContainsKey("Initialized");

            result.serverRedirectInfos = DataModelHelper.ToServerRedirectInfoDictionary(null, JsonMapper.ToObject(payload.TitleData["ServerRedirect"]));
            result.appVersion = payload.TitleData["AppVersion"];
            result.appUrl = payload.TitleData["AppUrl"];
            result.appRateUrl = payload.TitleData["AppRateUrl"];
            result.cndConfigInfo = new Dictionary<string, string>();
            JsonData cdn = JsonMapper.ToObject(payload.TitleData["CdnConfig"]);
            foreach (string key in cdn.Keys)
            {
                result.cndConfigInfo[key] = (string)cdn[key];
            }

            Hashtable currencies = new Hashtable();
            foreach (KeyValuePair<string, int> pair in payload.UserVirtualCurrency)
            {
                currencies[pair.Key] = pair.Value;
            }
            Hashtable userData = new Hashtable();
            foreach (KeyValuePair<string, UserDataRecord> pair in payload.UserData)
            {
                Hashtable record = new Hashtable();
                record["Value"] = pair.Value.Value;
                userData[pair.Key] = record;
            }
            Hashtable info = new Hashtable();
            info["UserVirtualCurrency"] = currencies;
            info["UserData"] = userData;
            result.data = new Hashtable();
            result.data["SessionTicket"] = answer.SessionTicket;
            result.data["PlayFabId"] = answer.PlayFabId;
            result.data["InfoResultPayload"] = info;
        }

        // The client's own sign-in: the player it acts as from now on, and the CloudScript revision it expects.
        public static void SignIn(PlayFab.ClientModels.LoginResult answer, Dobble.Net.LoginResult result)
        {
            Read(answer, result);
            GameAPIClientImpl.userId = answer.PlayFabId;
            NetworkManager.instance.cloudScriptsRevision = int.Parse(answer.InfoResultPayload.TitleData["CloudScriptRevision"]);
            NetworkManager.instance.curCloudScriptRevision = NetworkManager.instance.cloudScriptsRevision;
        }

        static string Value(Dictionary<string, UserDataRecord> data, string key)
        {
            UserDataRecord record;
            return data.TryGetValue(key, out record) ? record.Value : string.Empty;
        }
    }
}
