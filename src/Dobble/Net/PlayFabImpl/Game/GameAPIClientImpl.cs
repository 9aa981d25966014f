using PlayFab;

namespace Dobble.Net.PlayFabImpl.Game
{
    // The game server client: its title (server) id and the signed-in player's id.
    public class GameAPIClientImpl
    {
        public static string userId = string.Empty;

        public string serverId
        {
            get { return PlayFabSettings.TitleId; }
            set { PlayFabSettings.TitleId = value; }
        }
    }
}
