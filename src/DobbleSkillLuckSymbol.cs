/*
 * Casts the base skill and its buff, with a block condition tied to the global input state.
 */
using UnityEngine;

/// <summary>
/// 爆炸型
/// 技能效果：替换相应颜色
/// </summary>
public class DobbleSkillLuckSymbol : DobbleSkill
{
    public DobbleSkillLuckSymbol()
    {
    }

    protected override void CastSkill()
    {
        base.CastSkill();

        dobbleSkillBuff.CastBuff();
    }

    protected override void BlockConditionTest()
    {
        // 当触发前置条件：闪子生成结束时
        if (MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT)
        {
            OnBlockConditionReached();
        }
    }
}
