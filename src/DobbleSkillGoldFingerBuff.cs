/*
 * A skill buff type with no members beyond the base DobbleSkillBuff.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillGoldFingerBuff : DobbleSkillBuff
{
    public DobbleSkillGoldFingerBuff() {}
}
