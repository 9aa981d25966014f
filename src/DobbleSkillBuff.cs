/*
 * Base buff component. It stores the owning battle object and skill on init, and keeps one
 * remaining-time entry per cast when the skill duration is positive. Update counts these down and
 * calls StopBuff on expired entries; isCast stays true while any entry remains. A duration of -1
 * replaces the timers with a per-frame BuffOverConditionTest.
 */
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillBuff : MonoBehaviour
{
    protected DobbleSkill dobbleSkill;
    protected DobbleInBattle dobbleInBattle;

    protected float buffDuration;

    bool isCast;

    /// <summary>
    /// One countdown per cast, so overlapping casts expire independently.
    /// </summary>
    protected List<float> buffDurationList = new List<float>();


    public virtual void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        this.dobbleSkill = dobbleSkill;
        buffDuration = dobbleSkill.SkillProperty.buffDuration;
        this.dobbleInBattle = dobbleInBattle;
    }

    public virtual void SetBuffParas(DobbleSkillBuffParas buffParas)
    {

    }
    public virtual void CastBuff()
    {
        isCast = true;
        if (buffDuration > 0)
        {
            buffDurationList.Add(buffDuration);
        }

        ApplyCastVFX();
    }

    public virtual void SkillBlockBuffExpression()
    {

    }

    public virtual void ApplyCastVFX()
    {
        UIGamePlayControl.Instance.PlayDobbleSkillCastVFX(dobbleSkill);
    }

    public virtual void StopBuff(int index = 0)
    {
        // Reloads the duration from the skill before deciding whether there is a timer entry to
        // remove.
        buffDuration = dobbleSkill.SkillProperty.buffDuration;
        if (buffDuration > 0)
        {
            buffDurationList.RemoveAt(index);
        }
        // The buff stays cast while any other countdown remains.
        isCast = buffDurationList.Count == 0 ? false : true;
    }

    public virtual void SilenceBuff()
    {
        isCast = false;
    }

    public virtual void RelieveSilenceBuff()
    {
        isCast = true;
    }

    public virtual void ClearBuff()
    {
    }

    public virtual void DestroyBuffEffect()
    {


        isCast = false;
        buffDurationList.Clear();
    }

    protected virtual void Update()
    {


        // A duration of -1 skips the timers entirely and polls the end condition every frame
        // instead.
        if (buffDuration == -1)
        {
            BuffOverConditionTest();
        }
        else if (isCast)
        {
            for (var i = 0; i < buffDurationList.Count; i++)
            {
                // An entry is removed on the frame after it drops below zero. Example: 0.05 left
                // with deltaTime 0.1 gives -0.05, and the next frame removes it.
                if (buffDurationList[i] < 0)
                {
                    StopBuff(i);
                }
                else
                {
                    buffDurationList[i] -= Time.deltaTime;
                }
            }
        }
    }

    protected virtual void BuffOverConditionTest()
    {
    }

    public virtual void OnBuffOverConditionReached()
    {
        if (isCast)
        {
            StopBuff();
        }
    }

    public override string ToString()
    {
        var logString = "I am " + dobbleSkill.SkillProperty.name + "\'s buff, I will cast " + buffDuration + " timg long";
        return logString;
    }
}
