/*
 * Per-frame UI controllers for the kinds of active skill. Each reads the skill's state and
 * counters and sets uiSkill's bars, button, text, effects and cue audio. The energy variant shows
 * remaining charges and switches between the yellow and blue bars depending on whether energy is
 * left. The normal variant follows the cooldown and cast states, and the two use-once variants run
 * only the base check. Drain coroutines are started on uiSkill, so they run on that component.
 */
using UnityEngine;
using System.Collections;


public class UIDobbleSkillStateCtrlActEnergy : UIDobbleSkillStateCtrlActive
{
    /// <summary>
    /// Lets the ACTIVE_HELPER cue play once per charge cycle; it is reset whenever the skill is
    /// cooling.
    /// </summary>
    bool isActiveHelperAudioPlayed;

    public UIDobbleSkillStateCtrlActEnergy() : base()
    {

    }



    public override void Update()
    {

        if (skill.CurrSkillState == ESkillState.SILENCE ||
            skill.CurrSkillState == ESkillState.UNLOCAL)
            return;


        // Cooldown progress goes to the yellow bar while charges remain and to the blue bar once
        // they are gone. castCooldown 10 with 4 left gives 0.6.
        if (skill.CastEnergyCounter > 0)
            uiSkill.ImgFillYellow.fillAmount = 1 - skill.CastCooldownCounter / skill.SkillProperty.castCooldown;
        else
            uiSkill.ImgFillBlue.fillAmount = 1 - skill.CastCooldownCounter / skill.SkillProperty.castCooldown;


        // The blue bar counts as full when it is within one frame's deltaTime of 1, since the
        // float may never equal 1 exactly. Skills other than ACTIVE_HELPER call PlaySkillCueAudio
        // on every such frame.
        if (Mathf.Abs(uiSkill.ImgFillBlue.fillAmount - 1) <= Time.deltaTime)
        {
            if(skill.SkillProperty.id == (int)UsingSkillId.ACTIVE_HELPER)
            {
                if(!isActiveHelperAudioPlayed)
                {
                    uiSkill.PlaySkillCueAudio();
                    isActiveHelperAudioPlayed = true;
                }
            }
            else
                uiSkill.PlaySkillCueAudio();
        }
        else
            uiSkill.StopSkillCueAudio();


        uiSkill.TxtSkillCount.text = skill.CastEnergyCounter.ToString();


        // Each branch sets only some flags, so any flag a branch skips keeps what an earlier frame
        // left.
        if (skill.CurrSkillState == ESkillState.COOLING)
        {
            isActiveHelperAudioPlayed = false;
            uiSkill.IsImgBlueBar = true;
            uiSkill.IsBtnSkillReady = false;
            uiSkill.IsTxtSkillReady = false;
            uiSkill.IsVfxSkillFullConstant = false;
            uiSkill.IsVfxSkillFullBurst = false;
        }

        else if (skill.CurrSkillState == ESkillState.WAITING)
        {
            if (skill.CastEnergyCounter > 0)
            {
                uiSkill.IsImgBlueBar = false;
                uiSkill.IsImgYellowBar = true;
                uiSkill.IsImgYellowTable = true;
                uiSkill.IsDobblePop = true;
                uiSkill.IsBtnSkillReady = true;
                uiSkill.IsTxtSkillReady = true;
                uiSkill.IsVfxSkillFullConstant = true;
                uiSkill.IsVfxSkillFullBurst = true;
            }
        }

        else if (skill.CurrSkillState == ESkillState.BLOCKING)
        {
            // Once charges run out while blocked, the UI falls back to the blue recharge view.
            if (skill.CastEnergyCounter <= 0)
            {
                uiSkill.IsImgBlueBar = true;
                uiSkill.IsImgYellowBar = false;
                uiSkill.IsImgYellowTable = false;
                uiSkill.IsDobblePop = false;
                uiSkill.IsBtnSkillReady = false;
                uiSkill.IsTxtSkillReady = false;
                uiSkill.IsVfxSkillFullConstant = false;
                uiSkill.IsVfxSkillFullBurst = false;
            }
        }

        else if (skill.CurrSkillState == ESkillState.CASTING)
        {
            if (skill.CastEnergyCounter <= 0)
            {
                // StartCoroutine runs the coroutine up to its first yield at once, setting
                // isBarMinusing, so later frames do not start another.
                if (!isBarMinusing)
                    uiSkill.StartCoroutine(CoroutineMinusChargeBar());

                uiSkill.IsImgBlueBar = true;
                uiSkill.IsBtnSkillReady = false;
                uiSkill.IsTxtSkillReady = false;
                uiSkill.IsVfxSkillFullConstant = false;
                uiSkill.IsVfxSkillFullBurst = false;
            }
        }
    }


    /// <summary>
    /// Energy skills drop the yellow bar at once instead of draining it, then clear the pop after
    /// 0.25 s.
    /// </summary>
    override protected IEnumerator CoroutineMinusChargeBar()
    {
        isBarMinusing = true;

        uiSkill.IsImgYellowTable = false;
        uiSkill.IsImgYellowBar = false;
        yield return new WaitForSeconds(BAR_MINUS_TIME);


        uiSkill.IsDobblePop = false;

        isBarMinusing = false;
    }
}


public class UIDobbleSkillStateCtrlActManyTimeUseOnce : UIDobbleSkillStateCtrlActive
{
    public UIDobbleSkillStateCtrlActManyTimeUseOnce() : base()
    { }

    /// <summary>
    /// Only the base silence check runs, so this controller changes no UI each frame.
    /// </summary>
    public override void Update()
    {
        base.Update();
    }
}


public class UIDobbleSkillStateCtrlActNormal : UIDobbleSkillStateCtrlActive
{
    public UIDobbleSkillStateCtrlActNormal() : base()
    {

    }


    public override void Update()
    {
        if (skill.CurrSkillState == ESkillState.SILENCE ||
            skill.CurrSkillState == ESkillState.UNLOCAL)
            return;


        if (skill.CurrSkillState == ESkillState.COOLING)
        {
            // Cooldown 8 with CooldownCounter 2 gives fill 0.75.
            uiSkill.ImgFillBlue.fillAmount = 1 - skill.CooldownCounter / skill.SkillProperty.cooldown;
            uiSkill.IsImgBlueBar = true;
            uiSkill.IsBtnSkillReady = false;
            uiSkill.IsTxtSkillReady = false;
            uiSkill.IsVfxSkillFullConstant = false;
            uiSkill.IsVfxSkillFullBurst = false;
        }

        else if (skill.CurrSkillState == ESkillState.WAITING)
        {
            uiSkill.ImgFillYellow.fillAmount = 1;
            uiSkill.IsImgBlueBar = false;
            uiSkill.IsImgYellowBar = true;
            uiSkill.IsImgYellowTable = true;
            uiSkill.IsDobblePop = true;
            // This is called on every frame the skill is waiting.
            uiSkill.PlaySkillCueAudio();
            uiSkill.IsBtnSkillReady = true;
            uiSkill.IsTxtSkillReady = true;
            uiSkill.IsVfxSkillFullConstant = true;
            uiSkill.IsVfxSkillFullBurst = true;
        }

        else if (skill.CurrSkillState == ESkillState.BLOCKING)
        {
            // While blocked and charged, the bar stays full and the text stays shown, but the
            // button is not ready.
            uiSkill.ImgFillYellow.fillAmount = 1;
            uiSkill.IsBtnSkillReady = false;
            uiSkill.IsTxtSkillReady = true;
            uiSkill.IsVfxSkillFullBurst = false;
        }

        else if (skill.CurrSkillState == ESkillState.CASTING)
        {
            // The base drain coroutine runs here, so a castDuration of 0 gives the fixed 0.25 s
            // ramp.
            if (!isBarMinusing)
                uiSkill.StartCoroutine(CoroutineMinusChargeBar());

            uiSkill.StopSkillCueAudio();
            uiSkill.IsTxtSkillReady = false;
            uiSkill.IsVfxSkillFullConstant = false;
        }
    }
}


public class UIDobbleSkillStateCtrlActOneTimeUseOnce : UIDobbleSkillStateCtrlActive
{
    public UIDobbleSkillStateCtrlActOneTimeUseOnce() : base()
    {

    }


    /// <summary>
    /// As in the many-time variant, only the base check runs.
    /// </summary>
    public override void Update()
    {
        base.Update();
    }
}
