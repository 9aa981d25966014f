using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class SocialFollowGetStatusesAPI : PlayFabAPI<SocialFollowGetStatusesParameter, SocialFollowGetStatusesResult>, ISocialFollowGetStatusesAPI
    {
        protected override void Run(SocialFollowGetStatusesParameter param, AsyncResult<SocialFollowGetStatusesParameter, SocialFollowGetStatusesResult, NetError> async)
        {
            CloudScript(async, "socialFollowGetStatuses", null, (data, result) => result.statuses = Statuses(data["statuses"]));
        }

        public static Dictionary<string, bool> Statuses(JsonData data)
        {
            Dictionary<string, bool> statuses = new Dictionary<string, bool>();
            foreach (string key in data.Keys)
            {
                statuses[key] = (bool)data[key];
            }
            return statuses;
        }
    }
}
