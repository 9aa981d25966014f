// Tutorials named in code by their id (TutorialProgressRecorder takes the enum).
public enum TutorialID
{
    BATTLE_ELEVEN = 11,
}
