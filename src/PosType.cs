// How a card lays out its symbols: how many sit in the middle, the rest on a ring.
public enum PosType
{
    ONE_IN_MIDDLE,
    TWO_IN_MIDDLE,
    THR_IN_MIDDLE,
    NO_IN_MIDDLE,
}
