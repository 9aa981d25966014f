using System.Collections.Generic;
using LitJson;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class TutorialAddStarAPI : PlayFabAPI<TutorialAddStarParameter, TutorialAddStarResult>, ITutorialAddStarAPI
    {
        protected override void Run(TutorialAddStarParameter param, AsyncResult<TutorialAddStarParameter, TutorialAddStarResult, NetError> async)
        {
            CloudScript(async, "tutorialAddStar", Args("star", param.star.ToString()), (data, result) => result.star = (int)data["star"]);
        }
    }
}
