// A battle's goal beside the score: items to collect, combos to make, keys to earn.
public enum EExtraGoal
{
    ITEM,
    COMBO,
    KEY,
}
