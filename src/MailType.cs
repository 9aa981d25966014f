// The kinds of mail (MailInfo.type) the server sends; friend gifts are 13, daily solo rewards 8.
public enum MailType
{
    REWARD = 0,
    DUEL_GAME_REWARD = 1,
    PVP_RESULT = 2,
    make_friend_request = 10,
}
