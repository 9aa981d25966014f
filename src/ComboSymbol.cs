// A combo by the number of symbols it eliminates.
public enum ComboSymbol
{
    eliminate_02 = 2,
    eliminate_03 = 3,
    eliminate_04 = 4,
    eliminate_05 = 5,
    eliminate_06 = 6,
    eliminate_07 = 7,
    eliminate_08 = 8,
    eliminate_09 = 9,
    eliminate_10 = 10,
    eliminate_11 = 11,
    eliminate_12 = 12,
    eliminate_13 = 13,
    eliminate_14 = 14,
    eliminate_15 = 15,
    eliminate_16 = 16,
}
