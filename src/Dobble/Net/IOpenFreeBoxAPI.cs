namespace Dobble.Net
{
    public class OpenFreeBoxParameter : NetParameter
    {
    }

    public class OpenFreeBoxResult : NetResult
    {
        public MailInfo mail;
        public int freeBoxAvailableNum;
        public int freeBoxRemainingSeconds;
        public long twoFreeBoxAvailableTimeStampMilliseconds;
    }

    public interface IOpenFreeBoxAPI : INetGameAPI<OpenFreeBoxParameter, OpenFreeBoxResult, NetError>
    {
    }
}
