/*
 * Extends the base buff parameters with trick managers for this side and the opponent.
 */
using UnityEngine;

public class DobbleSkillBuffParasTrickMaster : DobbleSkillBuffParas
{
    public TrickManagerPVP myTrick;
    public TrickManagerPVP oppoTrick;
}
