/// <summary>
/// Runs the base cast and then fires the buff, with no other behavior.
/// </summary>
public class DobbleSkillTrickLengthChange : DobbleSkill
{
    public DobbleSkillTrickLengthChange()
        : base()
    { }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }
}
