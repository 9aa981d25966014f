public enum ESkillState
{
    CHAOS,
    COOLING,
    WAITING,
    BLOCKING,
    CASTING,
    SILENCE,
    UNLOCAL
}
