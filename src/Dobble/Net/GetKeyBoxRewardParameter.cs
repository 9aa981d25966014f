using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetKeyBoxRewardParameter : NetParameter
    {
        public List<ItemInfo> rewardItems = new List<ItemInfo>();
        public bool isTutorial;
    }
}
