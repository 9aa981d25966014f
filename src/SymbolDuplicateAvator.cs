// One symbol id of a card and how many times the card holds it.
public class SymbolDuplicateAvator
{
    public int symbolType;
    public int duplicateNum = 1;
}
