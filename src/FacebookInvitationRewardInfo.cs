public class FacebookInvitationRewardInfo
{
    public bool gotReward;
}
