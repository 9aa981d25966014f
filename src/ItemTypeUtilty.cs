// Item ids by kind: the currencies SC (gold), HC (gem), AP (energy), the counters "Experience",
// "DuelPoint" and "DobbleStar", and prefixed ids such as "DobbleCard_1", "Dobble_1", "PowerCard_1",
// "Power_1", "Bx_Shop_Bronze", "Unlimited_Energy..." and "Symbol...".
public static class ItemTypeUtilty
{
    static readonly string[] s_prefixes = { "DobbleCard", "PowerCard", "Dobble", "Power", "Bx", "Unlimited_Energy", "Symbol", "Token" };
    static readonly ItemType[] s_prefixTypes = { ItemType.DobbleCard, ItemType.PowerCard, ItemType.Dobble, ItemType.Power, ItemType.Box, ItemType.UnlimitEnergy, ItemType.Symbol, ItemType.Token };

    public static ItemType GetType(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return ItemType.Unknown;
        }
        switch (id)
        {
            case "SC": return ItemType.Gold;
            case "HC": return ItemType.Gem;
            case "AP": return ItemType.Energy;
            case "Experience": return ItemType.Experience;
            case "DuelPoint": return ItemType.DuelPoint;
            case "DobbleStar": return ItemType.PVPStar;
        }
        for (int i = 0; i < s_prefixes.Length; i++)
        {
            if (id.StartsWith(s_prefixes[i]))
            {
                return s_prefixTypes[i];
            }
        }
        return ItemType.Unknown;
    }

    // The item's unique name in analytics.
    public static string GetItemUni(string id)
    {
        return id;
    }

    // The item's analytics category.
    public static string GetItemType(string id)
    {
        switch (GetType(id))
        {
            case ItemType.Gold: return "softcurrency";
            case ItemType.Gem: return "hardcurrency";
            default: return GetType(id).ToString().ToLower();
        }
    }
}
