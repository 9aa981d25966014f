using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ActPath;

public class DobbleSkillTrickMasterBuff : DobbleSkillBuff
{
    public DobbleSkillTrickMasterBuff()
        : base()
    {

    }
}
