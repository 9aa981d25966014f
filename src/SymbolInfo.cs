public class SymbolInfo
{
    public string id;
}
