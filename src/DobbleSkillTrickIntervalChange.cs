/// <summary>
/// Casts the base skill, then fires its buff with nothing else added.
/// </summary>
public class DobbleSkillTrickIntervalChange : DobbleSkill
{
    public DobbleSkillTrickIntervalChange()
        : base()
    { }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }
}
