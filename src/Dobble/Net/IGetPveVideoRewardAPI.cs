namespace Dobble.Net
{
    public class GetPveVideoRewardParameter : NetParameter
    {
        public int gold;
    }

    public class GetPveVideoRewardResult : NetResult
    {
        public int currentGold;
    }

    public interface IGetPveVideoRewardAPI : INetGameAPI<GetPveVideoRewardParameter, GetPveVideoRewardResult, NetError>
    {
    }
}
