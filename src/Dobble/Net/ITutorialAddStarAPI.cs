namespace Dobble.Net
{
    public class TutorialAddStarParameter : NetParameter
    {
        public int star;
    }

    public class TutorialAddStarResult : NetResult
    {
        public int star;
    }

    public interface ITutorialAddStarAPI : INetGameAPI<TutorialAddStarParameter, TutorialAddStarResult, NetError>
    {
    }
}
