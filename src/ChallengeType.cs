public enum ChallengeType
{
    NomarlBattle,
    Defend,
}
