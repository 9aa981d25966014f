namespace Dobble.Net
{
    public class ConsumeTicketParameter : NetParameter
    {
    }

    public class ConsumeTicketResult : NetResult
    {
    }

    public interface IConsumeTicketAPI : INetGameAPI<ConsumeTicketParameter, ConsumeTicketResult, NetError>
    {
    }
}
