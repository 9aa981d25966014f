using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Dobble.Net.PlayFabImpl.Game
{
    public class GetShopDataAPI : PlayFabAPI<GetShopDataParameter, GetShopDataResult>, IGetShopDataAPI
    {
        protected override void Run(GetShopDataParameter param, AsyncResult<GetShopDataParameter, GetShopDataResult, NetError> async)
        {
            CloudScript(async, "getShopData", null, (data, result) =>
            {
                result.freeBoxAvailableNum = (int)data["freeBoxAvailableNum"];
                result.freeBoxRemainingSeconds = (int)data["freeBoxRemainingSeconds"];
                result.twoFreeBoxAvailableTimeStampMilliseconds = (long)data["twoFreeBoxAvailableTimeStampMilliseconds"];
                result.dtEnd = DateTimeOffset.FromUnixTimeMilliseconds((long)data["dtEnd"]).UtcDateTime;
                for (int i = 0; i < data["cards"].Count; i++)
                {
                    JsonData card = data["cards"][i];
                    ShopCardItem item = new ShopCardItem();
                    item.cardType = (ShopItem.EItemType)Enum.Parse(typeof(ShopItem.EItemType), (string)card["cardType"]);
                    item.cardID = (string)card["cardID"];
                    item.cardSaleID = (string)card["cardSaleID"];
                    item.leftPurchaseCount = (int)card["leftPurchaseCount"];
                    item.dtEnd = result.dtEnd;
                    result.listAvailableCard.Add(item);
                }
            });
        }
    }
}
