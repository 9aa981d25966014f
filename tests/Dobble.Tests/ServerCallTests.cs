// Server calls through NetworkManager to the PlayFab stand-in: a purchase that moves gold, and a purchase
// beyond the player's gold reaching the caller's error handler.
using Dobble.Net;
using Xunit;

public class ServerCallTests : GameTest
{
    AsyncResult<P, R, NetError> Send<I, P, R>(P param, NetworkErrorCallback<NetError> onError = null)
        where I : INetGameAPI<P, R, NetError> where P : NetParameter where R : NetResult
    {
        var call = NetworkManager.instance.SendMessage<I, P, R>(param, null, onError, onError == null);
        Assert.True(RunUntil(() => call.finished, 5f), typeof(I).Name + " did not finish");
        return call;
    }

    int Gold()
    {
        return Send<IGetInventoryAPI, GetInventoryParameter, GetInventoryResult>(new GetInventoryParameter()).result.gold.Value;
    }

    [Fact]
    public void PurchaseMovesGoldAndInsufficientFundsReachesTheErrorHandler()
    {
        var login = Send<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(new LoginWithDeviceIdParameter { deviceId = "test-device", createAccount = true });
        Assert.True(login.result.accountInfo.isNew);
        int gold = Gold();

        var buy = Send<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(new PurchaseItemParameter { itemId = "Bx_Shop_Bronze", price = 60 });
        Assert.False(buy.hasError);
        Assert.Equal("Bx_Shop_Bronze", buy.result.items[0].id);
        Assert.Equal(gold - 60, Gold());

        NetError handled = null;
        var broke = Send<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(new PurchaseItemParameter { itemId = "Bx_Shop_Bronze", price = gold }, e => handled = e);
        Assert.True(broke.hasError);
        Assert.Equal(ErrorCode.InsufficientFunds, handled.code);
        Assert.Equal(gold - 60, Gold());
    }
}
