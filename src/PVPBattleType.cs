public enum PVPBattleType
{
    NormalBattle,
    FriendBattle,
    RepeatBattle,
    ExpireReward,
}
