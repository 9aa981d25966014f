// Whether the account already got its reward for linking a WelviNor (PlayReal) or Facebook account.
public static class LinkedSocialRewardInfo
{
    public static bool playreal;
    public static bool facebook;
}
