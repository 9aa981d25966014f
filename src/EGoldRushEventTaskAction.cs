// The kinds of gold rush tasks, named by the Type attribute of GoldRushEvent's TaskInfo.
public enum EGoldRushEventTaskAction
{
    WinArenaGranSlam,
    WinArenaVSDobble,
    WinArenaWithUsingTricks,
}
