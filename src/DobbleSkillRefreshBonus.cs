/// <summary>
/// Casts the base skill, then fires its buff with no further steps.
/// </summary>
public class DobbleSkillRefreshBonus : DobbleSkill
{
    public DobbleSkillRefreshBonus() :base()
    { }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }
}
