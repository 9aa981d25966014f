/*
 * Base for the active-skill UI controllers. Its Update does nothing beyond leaving early for
 * SILENCE or UNLOCAL skills. Its coroutine drains the yellow charge bar when a cast starts, and
 * isBarMinusing lets subclasses avoid starting it twice.
 */
using UnityEngine;
using System.Collections;


public class UIDobbleSkillStateCtrlActive : UIDobbleSkillStateCtrl
{
    protected const float BAR_MINUS_TIME = 0.25f;
    protected bool isBarMinusing;


    public UIDobbleSkillStateCtrlActive() : base()
    {

    }


    public override void Update()
    {
        if (skill.CurrSkillState == ESkillState.SILENCE ||
            skill.CurrSkillState == ESkillState.UNLOCAL)
            return;
    }


    virtual protected IEnumerator CoroutineMinusChargeBar()
    {
        isBarMinusing = true;

        uiSkill.IsImgYellowTable = false;
        uiSkill.IsImgYellowBar = false;

        // With no cast duration the bar empties on a fixed 0.25 s ramp, so 0.125 s in gives fill
        // 0.5. Otherwise the fill follows the remaining cast time each frame until the counter
        // reaches 0.
        if (skill.SkillProperty.castDuration == 0)
        {
            float timeCount = 0;
            while (timeCount <= BAR_MINUS_TIME)
            {
                uiSkill.ImgFillYellow.fillAmount = 1 - (timeCount / BAR_MINUS_TIME);
                timeCount += Time.deltaTime;
                // Waits one frame.
                yield return 0;
            }
        }
        else
        {
            while (skill.CastDurationCounter > 0)
            {
                uiSkill.ImgFillYellow.fillAmount = skill.CastDurationCounter / skill.SkillProperty.castDuration;
                yield return 0;
            }
        }


        // This runs only after the bar has emptied, so the pop stays visible until then.
        uiSkill.IsDobblePop = false;

        isBarMinusing = false;
    }
}
