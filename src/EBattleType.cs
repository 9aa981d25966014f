public enum EBattleType
{
    PVE_MISSION,
    PVP_DUEL,
    EVENT_DAILY_SOLO,
}
