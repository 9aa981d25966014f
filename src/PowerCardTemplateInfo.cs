/// <summary>
/// Plain data record for a power-card template: string ids default to empty, rarity to 0, and both
/// int arrays start null.
/// </summary>
public class PowerCardTemplateInfo
{
    public string id = string.Empty;
    public string powerId = string.Empty;
    public int rarity = 0;
    public int[] birthPlaces;
    public int[] chapterIds;
}
