/*
 * A skill buff type that adds nothing to the base DobbleSkillBuff.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DobbleSkillFuryProfessorBuff : DobbleSkillBuff
{
    public DobbleSkillFuryProfessorBuff() {}
}
