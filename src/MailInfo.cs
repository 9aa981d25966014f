using System.Collections.Generic;

public class MailInfo
{
    public string uniqueKey;
    public int type;
    public string sender;
    public string title;
    public string content = string.Empty;
    public long time;
    public bool picked;
    public List<ItemInfo> attachements = new List<ItemInfo>();
}
