public class ProfileInfo
{
    // The local profile is to be sent to the server at the next login instead of taking the server's.
    public bool needSync;
}
