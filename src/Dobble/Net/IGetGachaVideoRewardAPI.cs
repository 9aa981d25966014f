namespace Dobble.Net
{
    public class GetGachaVideoRewardParameter : NetParameter
    {
        public int gold;
    }

    public class GetGachaVideoRewardResult : NetResult
    {
        public int currentGold;
    }

    public interface IGetGachaVideoRewardAPI : INetGameAPI<GetGachaVideoRewardParameter, GetGachaVideoRewardResult, NetError>
    {
    }
}
