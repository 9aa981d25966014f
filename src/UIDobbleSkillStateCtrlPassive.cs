/*
 * Shows the time left on a running passive time bonus every frame.
 */
using UnityEngine;

public class UIDobbleSkillStateCtrlPassive : UIDobbleSkillStateCtrl
{
    public UIDobbleSkillStateCtrlPassive() : base()
    {

    }

    public override void Update()
    {
        if (uiSkill.IsTimeBonus && uiSkill.TimeCounter != null)
        {
            // N1 rounds to one decimal and CeilToInt rounds up, so 3.46 s left shows "3.5s" and
            // sends 4 to the bonus display.
            uiSkill.TxtSkillPara.text = string.Format("{0:N1}s", uiSkill.TimeCounter.LeftTime);
            UIManagerForBattle.Instance.uiControlTimeBonusNew.UpdateCD(Mathf.CeilToInt(uiSkill.TimeCounter.LeftTime));
        }
    }
}
