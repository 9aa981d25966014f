/*
 * Casting runs the base cast first and then applies the attached buff through dobbleSkillBuff.
 */
using UnityEngine;

/// <summary>
/// 爆炸型
/// 技能效果：立即爆炸
/// </summary>
public class DobbleSkillFreezeTrick : DobbleSkill
{
    public DobbleSkillFreezeTrick()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }
}
