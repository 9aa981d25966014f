public class SimplifiedPlayerInfo
{
    public string id;
    public string nickName;
    public string iconId;
    public string iconUrl;
    public int duelPoint;
    public int exp;
}
