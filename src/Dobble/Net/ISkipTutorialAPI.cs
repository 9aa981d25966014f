namespace Dobble.Net
{
    public class SkipTutorialParameter : NetParameter
    {
    }

    public class SkipTutorialResult : NetResult
    {
        public string mailUniqueKey;
        public string nickName;
        public int nowCurrentPlayerHC;
        public int nowCurrentPlayerExp;
        public int nowCurrentPlayerStar;
    }

    public interface ISkipTutorialAPI : INetGameAPI<SkipTutorialParameter, SkipTutorialResult, NetError>
    {
    }
}
