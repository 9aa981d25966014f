//the powerup ids of the dobbles' (10xx) and the powers' (20xx) skills, see DobblePowerup.xml
public enum UsingSkillId
{
    ADD_COMBO = 1001,
    FROZEN_TIME = 1002,
    COLOR_MATCH = 1003,
    EATER = 1004,
    FURY_PROFESSOR = 1005,
    GAMBLE = 1006,
    LINK = 1007,
    ACTIVE_HELPER = 1008,
    MIRROR = 1009,
    RECOVER = 1010,
    TRICK_MASTER = 1011,
    TIME_SLOWER = 1012,
    TRICK_PUNCHER = 1013,

    GOLD_FINGER = 2001,
    TIME_EXTEN = 2002,
    SCORE_MASTER = 2003,
    REFRESH_BONUS = 2004,
    LUCK_FEELING = 2005,
    LUCK_SYMBOL = 2006,
    INSPIRE = 2007,
    FURY_CHARGE = 2008,
    FURY_MASTER = 2009,
    TRICK_INTERVAL_CHANGE = 2010,
    TRICK_LENGTH_CHANGE = 2011,
    FREEZE_TRICK = 2012
}
