namespace Dobble.Net
{
    public class FinishIAPPurchaseParameter : NetParameter
    {
        public string activity_id = string.Empty;
        public int revenue;
    }

    public class FinishIAPPurchaseResult : NetResult
    {
    }

    public interface IFinishIAPPurchaseAPI : INetGameAPI<FinishIAPPurchaseParameter, FinishIAPPurchaseResult, NetError>
    {
    }
}
