using System.Collections.Generic;

public static class GameDataHelper
{
    // Symbol cards in rewards that the player already owns (and the extra copies of a new one) become gold at the symbol's value:
    // rewards keep one card of each new symbol and gain the gold as "SC"; symbols lists the cards exchanged.
    public static void ExchangeExtraSymbolCardsWithGold(Dictionary<string, int> rewards, Dictionary<string, SymbolInfo> ownedSymbols,
        out Dictionary<string, int> symbols, out int gold)
    {
        symbols = new Dictionary<string, int>();
        gold = 0;
        foreach (KeyValuePair<string, int> pair in new Dictionary<string, int>(rewards))
        {
            SymbolTemplateInfo symbolInfo;
            if (ItemTypeUtilty.GetType(pair.Key) != ItemType.Symbol || !GamePlayDataManager.instance.symbolInfos.TryGetValue(pair.Key, out symbolInfo))
            {
                continue;
            }
            int extra = ownedSymbols.ContainsKey(pair.Key) ? pair.Value : pair.Value - 1;
            if (extra <= 0)
            {
                continue;
            }
            symbols[pair.Key] = extra;
            gold += extra * symbolInfo.value;
            if (extra == pair.Value)
            {
                rewards.Remove(pair.Key);
            }
            else
            {
                rewards[pair.Key] = 1;
            }
        }
        if (gold > 0)
        {
            int current;
            rewards.TryGetValue("SC", out current);
            rewards["SC"] = current + gold;
        }
    }
}
