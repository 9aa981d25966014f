// A paid purchase whose receipt is still to be validated by the server.
public class RestoreProductInfo
{
    public string receiptjson = string.Empty;
    public string signature = string.Empty;
    public uint purchasePrice;
    public string currencyCode = string.Empty;
    public string storeSpecificId = string.Empty;
    public decimal localizedPrice;
}
