/*
 * Casts the base skill and its buff. Buff parameters are forwarded to the buff instead of being
 * stored, and the skill reports that it generates symbols.
 */
using UnityEngine;

/// <summary>
/// 范围持续型
/// 技能效果：连连看（本质上是触发其他技能）
/// </summary>
public class DobbleSkillLink : DobbleSkill
{
    public DobbleSkillLink()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        dobbleSkillBuff.SetBuffParas(buffParas);
    }

    public override void ToggleCurrentSkills(bool para, DobbleSkillBuffParas _buffParas = null)
    {
        // A false call is ignored entirely, and only true reaches the base method.
        if (para) //解除buff或者移除卡片不受影响
        {
            base.ToggleCurrentSkills(para, _buffParas);
        }
    }

    public override bool IsSkillGenerateSymbol()
    {
        return true;
    }
}
