namespace Dobble.Net
{
    public class AddTutorialGemParameter : NetParameter
    {
        public int gem;
    }

    public class AddTutorialGemResult : NetResult
    {
        public int nowCurrentPlayerHC;
    }

    public interface IAddTutorialGemAPI : INetGameAPI<AddTutorialGemParameter, AddTutorialGemResult, NetError>
    {
    }
}
