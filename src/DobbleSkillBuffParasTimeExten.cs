/*
 * Extends the base buff parameters with countdown timers for both sides.
 */
using UnityEngine;

public class DobbleSkillBuffParasTimeExten : DobbleSkillBuffParas
{
    public TimeCountDowner timeCounter;
    public TimeCountDowner oppoTimeCounter;
}
