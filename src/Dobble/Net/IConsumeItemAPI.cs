namespace Dobble.Net
{
    public class ConsumeItemParameter : NetParameter
    {
        public string uid = string.Empty;
        public string id = string.Empty;
        public int count;
    }

    public class ConsumeItemResult : NetResult
    {
        public InventoryItem item;
    }

    public interface IConsumeItemAPI : INetGameAPI<ConsumeItemParameter, ConsumeItemResult, NetError>
    {
    }
}
