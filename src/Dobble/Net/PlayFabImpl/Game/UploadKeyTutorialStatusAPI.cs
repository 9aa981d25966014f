using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class UploadKeyTutorialStatusAPI : PlayFabAPI<UploadKeyTutorialStatusParameter, UploadKeyTutorialStatusResult>, IUploadKeyTutorialStatusAPI
    {
        protected override void Run(UploadKeyTutorialStatusParameter param, AsyncResult<UploadKeyTutorialStatusParameter, UploadKeyTutorialStatusResult, NetError> async)
        {
            CloudScript(async, "uploadKeyTutorialStatus", Args("isFinished", param.isFinished.ToString().ToLower()), null);
        }
    }
}
