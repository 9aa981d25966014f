public enum ESymbolUtilOrder
{
    ASCENDING,
    DESCENDING
}
