public enum EGameMode
{
    TIME_CHALLENGE,
    STEP_BY_STEP,
    AI_PVP,
    PVE,
}
