public enum EComboHintType
{
    NONE,
    GOOD,
    NICE,
    GREAT,
    AMAZING,
    COMBO_LEFT,
    COMBO_ALL,
}
