/*
 * Raises the super charge that fury mode gains per symbol while the buff lasts, and puts it back
 * when the buff is destroyed.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillFuryChargeBuff : DobbleSkillBuff
{
    private float chargeMagnitude;

    public DobbleSkillFuryChargeBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);

        // The first power parameter is parsed with the invariant culture, so "1.5" reads the same
        // in every locale.
        chargeMagnitude = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void CastBuff()
    {
        base.CastBuff();

        float battleConfigCharge = BattleManager.Instance.battleData.furyChargeTarget;
        // Scales the battle's configured target; for example, a magnitude of 0.5 with a target of
        // 100 sets 50 per symbol.
        BattleManager.Instance.furyModeController.SetSuperChargePerSymbol(chargeMagnitude * battleConfigCharge);
    }

    public override void DestroyBuffEffect()
    {
        base.StopBuff();

        BattleManager.Instance.furyModeController.ReCoverSuperChargePerSymbol();
    }
}
