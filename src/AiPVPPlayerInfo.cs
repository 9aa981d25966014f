using System.Collections.Generic;

public class AiPVPPlayerInfo
{
    public string userId;
    public string nickName;
    public string icon;
    public int level;
    public int duelPoint;
    public int score;
    public int pvpwinning;
    public List<DobbleInfo> dobbles = new List<DobbleInfo>();
    public List<PowerInfo> powers = new List<PowerInfo>();
}
