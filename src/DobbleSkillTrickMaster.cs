/*
 * Adds to its own side's trick symbol count and subtracts from the opponent's, using amounts read
 * from the skill's power parameters, then relights each trick collector to match, fires the buff
 * and re-enables input. InitSkill must run before casting so the amounts are set, and SetBuffParas
 * supplies the two targets; without them the counts stay untouched.
 */
using System;
using UnityEngine;

public class DobbleSkillTrickMaster : DobbleSkill
{
    private DobbleSkillBuffParasTrickMaster _buffParas;
    private int myNum;
    private int oppoNum;

    public DobbleSkillTrickMaster()
    {
    }

    public override void InitSkill(DobbleInBattle dobbleInBattle)
    {
        base.InitSkill(dobbleInBattle);
        // Parameters 0 and 1 become ints; for example [2, 1] adds 2 to the own count and takes 1
        // from the opponent's.
        this.myNum = Convert.ToInt32(this.SkillProperty.powerParameters[0]);
        this.oppoNum = Convert.ToInt32(this.SkillProperty.powerParameters[1]);
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        // Parameters of another type become null here, so casting skips the count changes while
        // the buff still receives them.
        this._buffParas = buffParas as DobbleSkillBuffParasTrickMaster;
        base.dobbleSkillBuff.SetBuffParas(buffParas);
    }

    protected override void CastSkill()
    {
        base.CastSkill();
        if (this._buffParas != null)
        {
            if (this._buffParas.myTrick != null)
            {
                this._buffParas.myTrick.CollectTrickSymbolNum = this._buffParas.myTrick.CollectTrickSymbolNum + this.myNum;
                this._buffParas.myTrick._dobbleTrickCollector.LightItemsByCollectNum(this._buffParas.myTrick.CollectTrickSymbolNum);
            }
            if (this._buffParas.oppoTrick != null)
            {
                this._buffParas.oppoTrick.CollectTrickSymbolNum = this._buffParas.oppoTrick.CollectTrickSymbolNum - this.oppoNum;
                this._buffParas.oppoTrick._dobbleTrickCollector.LightItemsByCollectNum(this._buffParas.oppoTrick.CollectTrickSymbolNum);
            }
        }
        base.dobbleSkillBuff.CastBuff();
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    public override void DestroySkill()
    {
        base.DestroySkill();
        if (this._buffParas != null)
        {
            this._buffParas = null;
        }
    }
}
