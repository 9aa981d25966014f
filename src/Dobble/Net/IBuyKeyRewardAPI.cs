namespace Dobble.Net
{
    public class BuyKeyRewardParameter : NetParameter
    {
        public int gem;
    }

    public class BuyKeyRewardResult : NetResult
    {
        public int gem;
    }

    public interface IBuyKeyRewardAPI : INetGameAPI<BuyKeyRewardParameter, BuyKeyRewardResult, NetError>
    {
    }
}
