/*
 * Reads a bonus from the first power parameter and, when cast, adds it as extra card refreshes on
 * the battle UI.
 */
using System;

public class DobbleSkillRefreshBonusBuff : DobbleSkillBuff
{
    private float bonus;

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
        // The invariant culture makes a value such as "2.5" parse the same in every locale.
        this.bonus = Convert.ToSingle(dobbleSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void CastBuff()
    {
        base.CastBuff();
        // The cast truncates, so a bonus of 2.9 adds 2 refreshes.
        UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.AddRefreshTimes((int)this.bonus);
    }
}
