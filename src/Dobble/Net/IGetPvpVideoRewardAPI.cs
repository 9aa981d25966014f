namespace Dobble.Net
{
    public class GetPvpVideoRewardResult : NetResult
    {
        public int gold;
        public int experience;
    }

    public interface IGetPvpVideoRewardAPI : INetGameAPI<GetPvpVideoRewardParameter, GetPvpVideoRewardResult, NetError>
    {
    }
}
