/*
 * Casting runs the base cast and then hands the effect to the attached buff.
 */
using UnityEngine;

/// <summary>
/// 爆炸型
/// 技能效果：增加图案掉落速度
/// </summary>
public class DobbleSkillFuryMaster : DobbleSkill
{
    public DobbleSkillFuryMaster()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }
}
