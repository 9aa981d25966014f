// Tutorials named in code by their id.
public enum ETutorialId
{
    NORMAL_ELEVEN = 11,
}
