namespace Dobble.WelviNor
{
    // Maps a WelviNor (PlayReal) user id to the custom id its game account logs in with, and back.
    public static class PlayRealUtils
    {
        private const string PREFIX = "PlayReal_";

        public static string GetCustomId(string userId)
        {
            return PREFIX + userId;
        }

        public static string GetUserId(string customId)
        {
            return customId.StartsWith(PREFIX) ? customId.Substring(PREFIX.Length) : customId;
        }
    }
}
