/// <summary>
/// Adds no behavior of its own; everything comes from DobbleSkillBuff.
/// </summary>
public class DobbleSkillScoreMasterBuff : DobbleSkillBuff
{
    public DobbleSkillScoreMasterBuff() : base()
    {
    }
}
