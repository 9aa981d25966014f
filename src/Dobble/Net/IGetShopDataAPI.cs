using System;
using System.Collections.Generic;

namespace Dobble.Net
{
    public class GetShopDataParameter : NetParameter
    {
    }

    public class GetShopDataResult : NetResult
    {
        public int freeBoxAvailableNum;
        public int freeBoxRemainingSeconds;
        public long twoFreeBoxAvailableTimeStampMilliseconds;
        public List<ShopCardItem> listAvailableCard = new List<ShopCardItem>();
        public DateTime dtEnd;
    }

    public interface IGetShopDataAPI : INetGameAPI<GetShopDataParameter, GetShopDataResult, NetError>
    {
    }
}
