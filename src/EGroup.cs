public enum EGroup
{
    NA,
    BATTLE,
    MAIN,
    ARENA,
    EVENT,
    CHALLENGE,
    GIFT,
    FRIEND,
    COLLECTION,
    SHOP,
    DECORATE,
    DIALOG,
    OPENBOX,
    NOTIFY,
}
