// The effect an elimination plays, by the size of the combo or the power that caused it.
public enum ComboVFXLevel
{
    NULL,
    ONE,
    TWO,
    RIFT,
    FALL,
    FLOWER,
    EATER,
    DOBLE_NORMAL_POWER,
    GAMBLE_ADDITION,
    GAMBLE_DECREASE,
}
