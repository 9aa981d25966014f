public class AiPVPGameInfo
{
    public long time;
    public string modeId;
    public string themeId;
    public string symbolId;
    public ChallengeType challengeType;
}
