// A symbol id that both cards hold and how many symbols a tap on it would eliminate.
public class SymbolMatchedAvator
{
    public int matchedSymbolID;
    public int matchedNum;

    public SymbolMatchedAvator()
    {
    }

    public SymbolMatchedAvator(SymbolMatchedAvator other)
    {
        matchedSymbolID = other.matchedSymbolID;
        matchedNum = other.matchedNum;
    }
}
