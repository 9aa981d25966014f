using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetAvailableStoreActivitiesIdsAPI : PlayFabAPI<GetStoreActivitiesParameter, GetStoreActivitiesResult>, IGetAvailableStoreActivitiesIdsAPI
    {
        protected override void Run(GetStoreActivitiesParameter param, AsyncResult<GetStoreActivitiesParameter, GetStoreActivitiesResult, NetError> async)
        {
            CloudScript(async, "getAvailableStoreActivitiesIds", null, (data, result) =>
            {
                for (int i = 0; i < data["ids"].Count; i++)
                {
                    result.ListStoreActivities.Add((string)data["ids"][i]);
                }
            });
        }
    }
}
