/*
 * Casting runs the base cast and then the attached buff. DestroySkill adds nothing beyond the base
 * cleanup.
 */
using UnityEngine;

/// <summary>
/// 爆炸型
/// 技能效果：直接加分
/// </summary>
public class DobbleSkillLuckFeeling : DobbleSkill
{
    public DobbleSkillLuckFeeling()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    public override void DestroySkill()
    {
        base.DestroySkill();

    }
}
