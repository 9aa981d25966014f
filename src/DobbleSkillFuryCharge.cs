/*
 * Casts the base skill and then its buff. The block condition depends on the fury state.
 */
using UnityEngine;

/// <summary>
/// 爆炸型
/// 技能效果：增加狂暴时间
/// </summary>
public class DobbleSkillFuryCharge : DobbleSkill
{
    public DobbleSkillFuryCharge()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    /// <summary>
    /// After the base test, the condition is reached whenever the fury controller reports
    /// FURY_FURYING.
    /// </summary>
    protected override void BlockConditionTest()
    {
        base.BlockConditionTest();

        if (BattleManager.Instance.furyModeController.FuryState == EFuryState.FURY_FURYING)
        {
            OnBlockConditionReached();
        }
    }
}
