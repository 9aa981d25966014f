using System.Collections.Generic;

public class BotInfo
{
    public string id;
    public string nickName;
    public int duelPoint;
    public int mmr;
    public int floatScore;
    public Dictionary<string, int> scores = new Dictionary<string, int>();
    public List<string> dobbles = new List<string>();
    public List<string> powers = new List<string>();
}
