namespace Dobble.Net
{
    public class GetCharacterRankParameter : NetParameter
    {
    }

    public class GetCharacterRankResult : NetResult
    {
        public UserLadderInfo info;
    }

    public interface IGetCharacterRankAPI : INetGameAPI<GetCharacterRankParameter, GetCharacterRankResult, NetError>
    {
    }
}
