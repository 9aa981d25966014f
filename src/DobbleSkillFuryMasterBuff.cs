/*
 * Sets the fury charge gained per symbol to a factor from the skill's first power parameter when
 * the buff is cast.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillFuryMasterBuff : DobbleSkillBuff
{
    private float factor;
    public DobbleSkillFuryMasterBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        // The value is passed as it is, with no battle setting multiplied in.
        factor = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void CastBuff()
    {
        base.CastBuff();

        BattleManager.Instance.furyModeController.SetFuryChargePerSymbol(factor);
    }
}
