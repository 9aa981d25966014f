/*
 * A buff with no behaviour of its own: every override only forwards to DobbleSkillBuff.
 */
using UnityEngine;

public class DobbleSkillColorMatchBuff : DobbleSkillBuff 
{
    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }

    public override void SkillBlockBuffExpression()
    {
        base.SkillBlockBuffExpression();
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
    }


}
