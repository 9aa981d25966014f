namespace Dobble.Net
{
    public class UploadKeyTutorialStatusParameter : NetParameter
    {
        public bool isFinished;
    }

    public class UploadKeyTutorialStatusResult : NetResult
    {
    }

    public interface IUploadKeyTutorialStatusAPI : INetGameAPI<UploadKeyTutorialStatusParameter, UploadKeyTutorialStatusResult, NetError>
    {
    }
}
