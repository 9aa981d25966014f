/// <summary>
/// Data record for a reward box template. It holds category strings, drop rates and item count, the
/// promise arrays, a duplicate chance, a symbol drop flag with its count, and min/max gold and gem
/// bounds. Nothing here validates those values; the arrays start null and the strings empty.
/// </summary>
public class RewardBoxTemplateInfo
{
    public string id = string.Empty;
    public string displayName = string.Empty;
    public string dobbleCategory = string.Empty;
    public string powerCategory = string.Empty;
    public string goldCategory = string.Empty;
    public string icon = string.Empty;
    public string boxOpenType = string.Empty;
    public int chapterId;
    public bool isPurchase;
    public int boxValue;
    public float dobbleDropRate;
    public float powerDropRate;
    public int dropItemNum;
    public int[] firstDropPromise;
    public int[] basePromise;
    public float duplicateChance;
    public bool isDropSymbol;
    public int symbolNum;
    public int minGold;
    public int maxGold;
    public int minGem;
    public int maxGem;
}
