/*
 * A skill buff whose init and cast overrides only call the base class, so it behaves as a plain
 * DobbleSkillBuff.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillGambleBuff : DobbleSkillBuff
{
    public DobbleSkillGambleBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }
}
