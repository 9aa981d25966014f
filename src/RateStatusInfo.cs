public class RateStatusInfo
{
    public int ratePVPWinCounter;
    public bool hasRatedGame;
}
