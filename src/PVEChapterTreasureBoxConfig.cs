using System.Collections.Generic;

// A chapter's treasure box (PVEChapterBox): the items it holds and the star counts that open it.
public class PVEChapterTreasureBoxConfig
{
    public int chapterId;
    public List<string> itemIdList = new List<string>();
    public int itemAmount;
    public List<int> starNumList = new List<int>();
    public int cooldownMinute;
    public List<string> starNameList = new List<string>();
}
