/*
 * Holds the PlayFab title identifier as a static read-only setting.
 */
namespace Dobble.Net.PlayFabImpl
{
    public static class PlayFabConfig
    {
        public static readonly string TitleID = "YOUR_PLAYFAB_TITLE_ID";

    }
}
