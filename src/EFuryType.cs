public enum EFuryType
{
    FURY_NULL,
    FURY_SCORE,
    FURY_EXTRA,
}
