using System.Collections.Generic;

public class PVEChapterRewardRecordInfo
{
    public int chapterId;
    public long nextPickTime;
    public bool isCoolDownTrigger;
    public List<BoxRewardInfo> boxRewardList = new List<BoxRewardInfo>();
}
