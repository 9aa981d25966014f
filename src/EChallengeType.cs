public enum EChallengeType
{
    CLASSIC,
    SPEED,
    COMBO_MASTER,
}
