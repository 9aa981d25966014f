namespace Dobble.Net
{
    public class PurchaseEnergyParameter : NetParameter
    {
    }

    public class PurchaseEnergyResult : NetResult
    {
    }

    public interface IPurchaseEnergyAPI : INetGameAPI<PurchaseEnergyParameter, PurchaseEnergyResult, NetError>
    {
    }
}
