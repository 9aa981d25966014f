public enum EAiAction
{
    eliminate_symbol,
    dobble_skill,
}
