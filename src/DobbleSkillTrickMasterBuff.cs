/*
 * Buff that only adds a constructor and keeps all behaviour from DobbleSkillBuff.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DobbleSkillTrickMasterBuff : DobbleSkillBuff
{
    public DobbleSkillTrickMasterBuff()
        : base()
    {

    }
}
