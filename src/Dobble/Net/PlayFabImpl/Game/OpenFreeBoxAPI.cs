using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class OpenFreeBoxAPI : PlayFabAPI<OpenFreeBoxParameter, OpenFreeBoxResult>, IOpenFreeBoxAPI
    {
        protected override void Run(OpenFreeBoxParameter param, AsyncResult<OpenFreeBoxParameter, OpenFreeBoxResult, NetError> async)
        {
            CloudScript(async, "openFreeBox", null, (data, result) =>
            {
                result.mail = DataModelHelper.ToMailInfo(null, data["mail"]);
                result.freeBoxAvailableNum = (int)data["freeBoxAvailableNum"];
                result.freeBoxRemainingSeconds = (int)data["freeBoxRemainingSeconds"];
                result.twoFreeBoxAvailableTimeStampMilliseconds = (long)data["twoFreeBoxAvailableTimeStampMilliseconds"];
            });
        }
    }
}
