/*
 * A skill buff whose init and cast overrides only call the base DobbleSkillBuff, so it adds no
 * effect of its own.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillFrozenTimeBuff : DobbleSkillBuff
{
    public DobbleSkillFrozenTimeBuff() {}

    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }
}
