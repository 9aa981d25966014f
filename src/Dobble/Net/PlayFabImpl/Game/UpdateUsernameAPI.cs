using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class UpdateUsernameAPI : PlayFabAPI<UpdateUsernameParameter, UpdateUsernameResult>, IUpdateUsernameAPI
    {
        protected override void Run(UpdateUsernameParameter param, AsyncResult<UpdateUsernameParameter, UpdateUsernameResult, NetError> async)
        {
            CloudScript(async, "updateUsername", Args("username", param.username), null);
        }
    }
}
