// Which matching symbol a hint points at: the one with the fewest or the most copies.
public enum HintType
{
    LEAST,
    MOST,
}
