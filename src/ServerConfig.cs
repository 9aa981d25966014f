using Dobble.Net.PlayFabImpl;

// The game server to log into: the PlayFab title.
public static class ServerConfig
{
    public static string ServerId
    {
        get { return PlayFabConfig.TitleID; }
    }
}
