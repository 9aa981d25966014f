// What a symbol of a card is worth to the next card: on it (useful), twice on this card (interesting), both, or neither.
public enum SymbolValue
{
    Useless,
    Interesting,
    Useful,
    InterestinglyUseful,
}
