/*
 * Casting runs the base cast, then the attached buff carries out the effect.
 */
using UnityEngine;

/// <summary>
/// 爆炸型
/// 技能效果：增加连击加成
/// </summary>
public class DobbleSkillInspire : DobbleSkill
{
    public DobbleSkillInspire()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();


        dobbleSkillBuff.CastBuff();
    }
}
